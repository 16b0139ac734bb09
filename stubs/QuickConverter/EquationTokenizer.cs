// Stand-in for QuickConverter, which no package registry serves. PlayerUserControl only registers
// namespaces for its expressions; this keeps the registered types.
using System;
using System.Collections.Generic;

namespace QuickConverter
{
    public static class EquationTokenizer
    {
        private static readonly List<Type> namespaces = new List<Type>();

        public static void AddNamespace(Type type)
        {
            if (!namespaces.Contains(type))
                namespaces.Add(type);
        }
    }
}
