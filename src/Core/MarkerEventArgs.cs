/*
 * An event argument type that carries no data beyond what EventArgs has.
 */
using System;

namespace Core
{
  internal class MarkerEventArgs : EventArgs
  {
  }
}
