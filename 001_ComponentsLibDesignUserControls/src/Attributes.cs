using System;

namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// Print attributes of a header line, as bits: centred 1 and double size 2 as Header_B_UC
    /// writes them, inverted 4.
    /// </summary>
    [Flags]
    public enum Attributes
    {
        noattr = 0,
        centered = 1,
        doubleHeight = 2,
        invert = 4
    }
}
