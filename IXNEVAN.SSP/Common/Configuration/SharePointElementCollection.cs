/*
 * Collects SharePoint connection elements as the configuration system parses them and exposes them
 * as a typed sequence keyed by name. Each element the parser creates is also appended to a private
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace IXNEVAN.SSP.Common.Configuration
{
    public class SharePointElementCollection : ConfigurationElementCollection, IEnumerable<SharePointElement>
    {
        private readonly List<SharePointElement> _elements;

        public SharePointElementCollection()
        {
            _elements = new List<SharePointElement>();
        }

        protected override ConfigurationElement CreateNewElement()
        {
            var element = new SharePointElement();
            _elements.Add(element);
            return element;
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SharePointElement)element).Name;
        }

        /// <summary>
        /// Hides the base non-generic enumerator, so foreach and LINQ over this type walk the
        /// private list in creation order.
        /// </summary>
        public new IEnumerator<SharePointElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }
}
