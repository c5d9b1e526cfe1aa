/*
 * Enums for WebSocket frame fields and connection state. Opcode values match the RFC 6455 frame
 * opcodes, while Fin, Mask and Rsv each hold a single header bit as 0 or 1.
 */
namespace WebSocketSharp
{
  #region Internal Enums

  internal enum Fin : byte
  {
    More  = 0,
    Final = 1
  }

  internal enum Mask : byte
  {
    Unmask = 0,
    Mask   = 1
  }

  internal enum Rsv : byte
  {
    Off = 0,
    On  = 1
  }

  #endregion

  #region Public Enums

  public enum ByteOrder : byte
  {
    Little = 0,
    Big    = 1
  }

  public enum CompressionMethod : byte
  {
    None    = 0,
    Deflate = 1
  }

  public enum Opcode : byte
  {
    Cont   = 0x0,
    Text   = 0x1,
    Binary = 0x2,
    Close  = 0x8,
    Ping   = 0x9,
    Pong   = 0xa
  }

  /// <summary>
  /// States run in lifecycle order, from Connecting 0 to Closed 3.
  /// </summary>
  public enum WebSocketState : ushort
  {
    Connecting = 0,
    Open       = 1,
    Closing    = 2,
    Closed     = 3
  }

  #endregion
}
