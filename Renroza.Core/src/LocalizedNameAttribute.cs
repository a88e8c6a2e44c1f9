/*
 * Supplies a localized name: setting ResourceType builds a ResourceManager over that type, and
 * LocalizedName looks up ResourceLabel in Common.Culture, so ResourceType must be set before
 * LocalizedName is read.
 */
using Renroza.Core.Localization;
using System.Resources;

namespace Renroza.Core
{
    public class LocalizedNameAttribute : Attribute
    {
        Type _resourceType;
        ResourceManager _rm;

        public string ResourceLabel { get; set; }
        public Type ResourceType
        {
            get => _resourceType;
            set
            {
                _resourceType = value;
                _rm = new ResourceManager(value);
            }
        }

        public string LocalizedName
        {
            get
            {
                return _rm.GetString(ResourceLabel, Common.Culture);
            }
        }
    }
}
