/*
 * Keeps one Index<T> per property name and routes value and id pairs into these indexes. AddValue
 * and RemoveValue skip null values. Otherwise they reach the value's entry through the index's
 * AddValue and then add or remove the id.
 */
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using System;
using System.Collections.Generic;
using System.Web;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.TabularDataManager
{
    public class TabularEngine<T> where T : IXNEVAN.SSP.Module.SelfService.Model.Index.Entity
    {
        string identity = "EntityId";
        public Dictionary<string, Index<T>> indices = new Dictionary<string, Index<T>>();

        public void Add(TabularDataItem i)
        {

        }
        public void AddValue(string indexedProperty, object value, object id)
        {
            if (value != null)
            {
                this.GetIndex(indexedProperty).AddValue(value).AddKey(id);
            }
        }
        public void RemoveValue(string indexedProperty, object value, string Id)
        {
            if (value != null)
            {
                this.GetIndex(indexedProperty).AddValue(value).RemoveKey(Id);
            }
        }
        /// <summary>
        /// Creates the index on first request, so it never returns null and repeated calls share
        /// one instance.
        /// </summary>
        public Index<T> GetIndex(string indexedProperty)
        {
            if (!indices.ContainsKey(indexedProperty))
                indices.Add(indexedProperty, new Index<T>());
            return indices[indexedProperty];
        }

    }
}
