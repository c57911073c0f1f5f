/*
 * Inverted index that maps each value to the set of keys holding it. AddValue returns the value's
 * KeyMap and creates it on first use, so callers add keys through the result. GetKeys returns null
 * for an unknown value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public class Index<T>
    {
        public Dictionary<Object, KeyMap> valuesToKeys = new Dictionary<object, KeyMap>();

        public KeyMap AddValue(Object value)
        {
            if (!valuesToKeys.ContainsKey(value))
                valuesToKeys.Add(value, new KeyMap());
            return valuesToKeys[value];
        }

        public Dictionary<Object, HashSet<Object>> GetValuesToKeys()
        {
            // The new dictionary holds the same HashSet instances, so changing one of them changes
            // the index.
            return valuesToKeys.ToDictionary(x => x.Key, x => x.Value.Keys);
        }

        public HashSet<Object> GetKeys(Object value)
        {
            if (valuesToKeys.ContainsKey(value))
            {
                return valuesToKeys[value].Keys;
            }
            return null;
        }

    }
}
