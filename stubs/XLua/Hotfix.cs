// Stand-in for XLua's hotfix marking: [Hotfix(HotfixFlag...)] tags a class that Lua patches may replace.
// Nothing is patched here; the attribute only records its flag.
using System;

namespace XLua
{
    [Flags]
    public enum HotfixFlag
    {
        Stateless = 0,
        Stateful = 1,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class HotfixAttribute : Attribute
    {
        public HotfixAttribute(HotfixFlag flag = HotfixFlag.Stateless)
        {
            Flag = flag;
        }

        public HotfixFlag Flag { get; private set; }
    }
}
