// Stand-in for R2API, the game's modding API: only the attribute the plugin puts on itself.
using System;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class R2APISubmoduleDependency : Attribute
    {
        public string[] SubmoduleNames { get; }

        public R2APISubmoduleDependency(params string[] submoduleNames) => SubmoduleNames = submoduleNames;
    }
}
