// Stand-in for XLua's hotfix marking: [Hotfix(HotfixFlag...)] tags a class that Lua patches may replace.
// Nothing is patched here; the attribute only marks the class.
using System;

namespace XLua
{
    public enum HotfixFlag
    {
        Stateless = 0,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class HotfixAttribute : Attribute
    {
        public HotfixAttribute(HotfixFlag flag = HotfixFlag.Stateless)
        {
        }
    }
}
