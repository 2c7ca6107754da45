/*
 * Describes one application module: its identifier, title, start pages given as types, icon,
 * accent color and a free-form settings bag. On construction the module puts itself into the Unity
 * container.
 */
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System;
using Xamarin.Forms;

namespace TalraNix.Infrastructure.Classes
{
    public class AppModule : IAppModule
    {
        public int Id
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public Type StartPage
        {
            get;
            set;
        }

        public Type SecondaryStartPage
        {
            get;
            set;
        }

        public string IconSource
        {
            get;
            set;
        }

        public Color AccentColor
        {
            get;
            set;
		}

		public Dictionary<string, object> Settings
		{
			get;
			set;
		}

        public AppModule(IUnityContainer container)
        {
			// The type argument is inferred as AppModule, so the instance is registered under that
			// type with a container-controlled (singleton) lifetime.
			container.RegisterInstance(this, new ContainerControlledLifetimeManager());
			Settings = new Dictionary<string, object>();
        }
    }
}
