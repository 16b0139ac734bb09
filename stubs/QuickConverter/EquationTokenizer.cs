// Stand-in for QuickConverter, which no package registry serves. PlayerUserControl only registers
// namespaces for its expressions, and no view holds such an expression.
using System;

namespace QuickConverter
{
    public static class EquationTokenizer
    {
        public static void AddNamespace(Type type)
        {
        }
    }
}
