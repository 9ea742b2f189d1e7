/*
 * Delegate types for callbacks taking an index, nothing, or a string.
 */
namespace Common
{
    public delegate void Uint32Delegate(uint index);
    public delegate void VoidDelegate();
}

namespace FenteDex
{
    public delegate void OnStringOk(string str);
}
