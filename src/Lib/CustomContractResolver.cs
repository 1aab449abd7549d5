/*
 * Json.NET contract resolver that renames properties through GlobalParamHelper.PropertyMappings,
 * falling back to the default name. It also stops serializing any property whose resolved name is
 * in GlobalParamHelper.IgnorePropList.
 */
using Bratevik.WebApi.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Web;

namespace Bratevik.WebApi.Lib
{
    public class CustomContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            string outputPropName = null;
            return !GlobalParamHelper.PropertyMappings.TryGetValue(propertyName, out outputPropName) ? base.ResolvePropertyName(propertyName) : outputPropName;
        }

        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);
            // PropertyName is already the mapped name at this point, so the ignore list must hold
            // output names. Deserialization still reads these properties.
            if (GlobalParamHelper.IgnorePropList.Contains(jsonProperty.PropertyName))
            {
                jsonProperty.ShouldSerialize = instance => { return false; };
            }
            return jsonProperty;
        }
    }
}
