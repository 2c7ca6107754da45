/*
 * Tracks the modules an application registers. Each registered Type is wrapped in an AppModuleInfo
 * and resolved at once through the Unity container, so the instance list fills as types are
 * registered. ModulesInfo and Modules stay index-aligned only while entries are added through
 * RegisterModule.
 */
using System;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace TalraNix.Infrastructure.Classes
{
    public class ModulesManager
    {
        IUnityContainer _container;

        public List<AppModuleInfo> ModulesInfo
        {
            get;
            set;
        }

        public List<IAppModule> Modules
        {
            get;
            set;
        }

        public ModulesManager(IUnityContainer container)
        {
            _container = container;
            ModulesInfo = new List<AppModuleInfo>();
            Modules = new List<IAppModule>();
        }

        public void RegisterModule(Type module)
        {
            AppModuleInfo ainfo = new AppModuleInfo(module);
            ModulesInfo.Add(ainfo);
            // The as-cast yields null when the resolved object does not implement IAppModule, and
            // that null is still added.
            Modules.Add(_container.Resolve(ainfo.ModuleType) as IAppModule);
        }

        [Obsolete("For getting Module instance, look into the Modules property instead")]
        public IAppModule InstanciateAppModule(AppModuleInfo appModuleInfo)
        {
            // The match is on exact runtime type; on a miss the module is resolved and appended to
            // Modules but not to ModulesInfo.
            var module = Modules.FirstOrDefault(x => x.GetType() == appModuleInfo.ModuleType);
            if (module == null)
            {
                module = _container.Resolve(appModuleInfo.ModuleType) as IAppModule;
                Modules.Add(module);
            }
            return module;
        }
    }
}
