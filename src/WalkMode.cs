/*
 * Serializable walk modes: a single pass, ping-pong back and forth, or loop.
 */
using System;

[Serializable]
public enum WalkMode
{
    Single,
    PingPong,
    Loop
}
