/*
 * Bit-flag HTTP authentication schemes, numbered as in System.Net.AuthenticationSchemes.
 */
using System;

namespace WebSocketSharp.Net
{
  [Flags]
  public enum AuthenticationSchemes
  {
    None      = 0,
    Digest    = 1,
    Basic     = 8,
    Anonymous = 0x8000
  }
}
