/*
 * Keeps one Index<T> per property name and feeds it entity or item values keyed by their ids.
 * AddValues(T) reads an entity's values through EntityPropertyGetter and only touches property
 * names that already have an index, while AddValues(IndexItem) creates an index for every property
 * the item carries. Null values are skipped when adding or removing.
 */
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.IndexManager
{
    public class EntityIndexEngine<T> where T : Entity
    {
        /// <summary>
        /// Maps a property name to its index; filled lazily by GetIndex, so a name appears here
        /// only after something has asked for it.
        /// </summary>
        public Dictionary<string, Index<T>> indices = new Dictionary<string, Index<T>>();

        public void AddValues(T entity)
        {
            if (indices.Keys.Any())
            {
                foreach (var indexedProperty in indices.Keys)
                {
                    var index = GetIndex(indexedProperty);
                    var properties = EntityPropertyGetter.GetAllProperties(entity);

                    // Both the indexed value and the "EntityId" entry must exist; the id is cast
                    // to string, so a non-null id of another type throws InvalidCastException.
                    if (properties.ContainsKey(indexedProperty) && properties.ContainsKey(identity))
                        AddValue(indexedProperty, properties[indexedProperty], (string)properties[identity]);
                }
            }
        }

        public void AddValues(IndexItem item)
        {
            foreach (KeyValuePair<string, object> property in item.Properties)
            {
                var index = GetIndex(property.Key);
                AddValue(property.Key, property.Value, item.Id);
            }
        }

        private string identity = "EntityId";

        public void RemoveValues(T entity)
        {
            if (indices.Keys.Any())
            {
                foreach (var indexedProperty in indices.Keys)
                {
                    var properties = EntityPropertyGetter.GetAllProperties(entity);

                    if (properties.ContainsKey(indexedProperty) && properties.ContainsKey(identity))
                        RemoveValue(indexedProperty, properties[indexedProperty],(string)properties[identity]);
                }
            }
        }

        public void AddValue(string indexedProperty, object value, object id)
        {
            if (value != null)
            {
                // The object returned by the index's AddValue for this value receives the id
                // through AddKey.
                GetIndex(indexedProperty).AddValue(value).AddKey(id);
            }
        }

        public void RemoveValue(string indexedProperty, object value, string Id)
        {
            if (value != null)
            {
                GetIndex(indexedProperty).AddValue(value).RemoveKey(Id);
            }
        }

        public Index<T> GetIndex(string indexedProperty)
        {
            // Creates an empty index on first request. In the loops of AddValues(T) and
            // RemoveValues the name is already present, so the dictionary is not changed while its
            // keys are being enumerated.
            if (!indices.ContainsKey(indexedProperty)) indices.Add(indexedProperty, new Index<T>());
            return indices[indexedProperty];
        }
    }
}
