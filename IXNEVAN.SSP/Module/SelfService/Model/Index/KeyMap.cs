/*
 * Set of keys stored under one index value. The parameterless constructor starts an empty set. The
 * other constructor keeps the given set itself, so later AddKey and RemoveKey calls also change
 * the caller's set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public class KeyMap
    {
        public HashSet<Object> Keys { get; set; }

        public KeyMap() { Keys = new HashSet<object>(); }

        public KeyMap(HashSet<Object> keys)
        {
            Keys = keys;
        }

        public void AddKey(Object key)
        {
            if (!Keys.Contains(key)) Keys.Add(key);
        }
        public void RemoveKey(Object key)
        {
            if (Keys.Contains(key)) Keys.Remove(key);
        }
    }
}
