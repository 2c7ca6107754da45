/*
 * Wraps a module's Type so ModulesManager can later resolve it from the container.
 */
using System;

namespace TalraNix.Infrastructure.Classes
{
    public class AppModuleInfo
    {
        public Type ModuleType
        {
            get;
            set;
        }

        public AppModuleInfo(Type type)
        {
            ModuleType = type;
        }
    }
}
