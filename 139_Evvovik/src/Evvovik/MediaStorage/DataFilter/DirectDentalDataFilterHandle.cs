/*
 * Holds a filter's name, parameter string and plugin Guid as an IFilterHandle; all three are set
 * once by the constructor and only read afterwards, since every setter is private.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.MediaStorage.DataFilter
{
    public class DirectDentalDataFilterHandle : IFilterHandle
    {
        private string _name;

        private string _parameters;

        private Guid _ddPluginGuid;

        public string Name
        {
            get => _name;
            private set => _name = value;
        }

        public string Parameters
        {
            get => _parameters;
            private set => _parameters = value;
        }

        public Guid DDFilterPluginGuid
        {
            get => _ddPluginGuid;
            private set => _ddPluginGuid = value;
        }

        /// <summary>
        /// Stores the arguments as given, with no check for null strings or Guid.Empty.
        /// </summary>
        public DirectDentalDataFilterHandle(string name, string parameters, Guid ddpluginGuid)
        {
            Name = name;
            Parameters = parameters;
            DDFilterPluginGuid = ddpluginGuid;
        }
    }
}
