using System.Runtime.CompilerServices;
namespace System.Runtime.CompilerServices
{
    internal class IgnoresAccessChecksToAttribute : Attribute
    {
        private readonly string _backing;

        /// <summary>
        /// Keeps the assembly name passed in; the attribute is matched by type name, so it is
        /// declared here rather than referenced from another library.
        /// </summary>
        public IgnoresAccessChecksToAttribute(string b)
        {
            this._backing = b;
        }

        internal string AssemblyName { get { return this._backing; } }
    }
}
