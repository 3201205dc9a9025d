/*
 * Pointer interaction states, stored in a byte, with None first.
 */
namespace FenvaBex.GUI;

public enum MouseState : byte { None, Over, Down, Block }
