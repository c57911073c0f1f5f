/*
 * Flattens an entity into a name-to-value dictionary for indexing. GetAllProperties starts with
 * the dynamic entries of a DynamicEntity, then adds the public properties of the Entity type,
 * skipping any name already present.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using System.Collections.Generic;
using System.Reflection;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.IndexManager
{
    class EntityPropertyGetter
    {
        public static Dictionary<string, object> GetProperties(Entity entity)
        {
            Dictionary<string, object> obj = new Dictionary<string, object>();

            if (entity is DynamicEntity)
            {
                foreach (var item in ((DynamicEntity)entity).Properties)
                {
                    obj.Add(item.Key, item.Value);
                }
            }
            return obj;
        }

        public static Dictionary<string, object> GetAllProperties(Entity entity)
        {
            Dictionary<string, object> obj = new Dictionary<string, object>();

            foreach (var item in GetProperties(entity))
            {
                obj.Add(item.Key, item.Value);
            }

            // Reflection uses typeof(Entity), not the runtime type, so properties declared only on
            // subclasses are not read. A dynamic entry with the same name as an Entity property
            // takes precedence over it.
            PropertyInfo[] properties = typeof(Entity).GetProperties();
            
            foreach (var property in properties)
            {
                if (!obj.ContainsKey(property.Name))
                {
                    obj.Add(property.Name, property.GetValue(entity));
                }
            }
            
            return obj;
        }
    }
}
