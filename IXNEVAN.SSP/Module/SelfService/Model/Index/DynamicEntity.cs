/*
 * Index entity with an open set of named values; the constructor starts Properties empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public class DynamicEntity : Entity
    {
        public DynamicEntity()
        {
            Properties = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Properties { get; set; }

    }
}
