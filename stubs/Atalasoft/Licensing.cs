// Stand-in for Atalasoft DotImage licensing. No licence exists for this stand-in: every key is refused.
using System;

namespace Atalasoft.Licensing
{
    public static class AtalaLicense
    {
        public static void SetAssemblyLicense(string license)
        {
            throw new InvalidOperationException("The DotImage stand-in holds no licence and refuses every key.");
        }
    }
}
