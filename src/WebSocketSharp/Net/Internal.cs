/*
 * Parser states for HTTP input: chunked-body stage, request line versus headers, and CR/LF
 * line-ending tracking.
 */
namespace WebSocketSharp.Net
{
  internal enum InputChunkState
  {
    None         = 0,
    Body         = 1,
    BodyFinished = 2,
    Trailer      = 3
  }

  internal enum InputState
  {
    RequestLine = 0,
    Headers     = 1
  }

  internal enum LineState
  {
    None = 0,
    CR   = 1,
    LF   = 2
  }
}
