/*
 * Declares an attribute that stores one assembly name, given to its constructor and read back
 * through the AssemblyName property.
 */
using System.Runtime.CompilerServices;
namespace System.Runtime.CompilerServices
{
    internal class IgnoresAccessChecksToAttribute : Attribute
    {
        private readonly string _assemblyName;

        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
            this._assemblyName = assemblyName;
        }

        internal string AssemblyName { get { return this._assemblyName; } }
    }
}
