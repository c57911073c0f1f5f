/*
 * Wraps the process-wide MemoryCache.Default behind one static lock. Each value written through
 * Storage or SetStorage gets a companion entry under the key plus a fixed suffix. That entry holds
 * the value's absolute expiration and expires at the same moment, so reports can show when items
 * lapse. Storage reads a value or creates it, SetStorage overwrites, GetStorage reads, and
 * ClearStorage removes a value together with its companion. GetCachedItems and
 * GetCachedItemsAsHtml list the non-companion keys with each value, its type, its element count
 * and its expiration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Text;

namespace IXNEVAN.SSP.Module.SelfService.Helpers
{
    public static class CacheHelper
    {

        /// <summary>
        /// Caches a value in memory and releases it after defined interval..
        /// </summary>
        /// <typeparam name="T">Type to cache</typeparam>
        /// <param name="key">Cache key</param>
        /// <param name="absolutExpiration">Absolute expiration offset</param>
        /// <param name="createFunction">Function to create value</param>
        /// <returns></returns>
        public static T Storage<T>(string key, DateTimeOffset absolutExpiration, Func<T> createFunction)
        {
            // A key that is only whitespace is rejected too, with the same ArgumentNullException.
            if (String.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            // The lookup and the create run inside one lock, so two callers missing the same key
            // cannot both build it. A slow createFunction therefore holds up every other locked
            // cache call until it returns.
            lock (lockObject)
            {
                var localCache = MemoryCache.Default;
                var outValue = localCache[key];

                if (outValue == null)
                {
                    // If the factory returns null, nothing is stored and the method returns
                    // default(T). The factory will then run again on the next call.
                    outValue = createFunction.Invoke();
                    if (outValue != null)
                    {
                        localCache.Set(key, outValue, absolutExpiration);
                        // For key "users", the expiration is also stored under
                        // "users_AbsoluteExpiration", with the same expiry.
                        localCache.Set(key + Cache_Expiration_Suffix, absolutExpiration, absolutExpiration);
                    }
                }

                if (outValue != null)
                    return (T)outValue;
                else
                    return default(T);
            }
        }

        public static T SetStorage<T>(string key, T entity, DateTimeOffset absolutExpiration)
        {
            if (String.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            lock (lockObject)
            {

                var localCache = MemoryCache.Default;
                // Set overwrites any existing value without running a factory. It also refreshes
                // the companion expiration entry.
                localCache.Set(key, entity, absolutExpiration);
                localCache.Set(key + Cache_Expiration_Suffix, absolutExpiration, absolutExpiration);
                // Returns the same entity it was given, so a caller can store and use a value in
                // one expression.
                return entity;
            }
        }

        /// <summary>
        /// Try to get a value by key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns>Default value if key is missing or value is null..</returns>
        public static T GetStorage<T>(string key)
        {
            if (String.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            object item;

            // Only the read happens under the lock; the cast to T happens after it is released.
            lock (lockObject)
            {
                var localCache = MemoryCache.Default;
                item = localCache[key];
            }

            if (item != null)
                return (T)item;
            else
                return default(T);
        }

        /// <summary>
        /// Remove an element from the cache..
        /// </summary>
        /// <param name="key"></param>
        public static void ClearStorage(string key)
        {
            if (String.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            lock (lockObject)
            {
                var localCache = MemoryCache.Default;
                localCache.Remove(key);
                // The companion entry is removed as well. Removing a key that is not present does
                // nothing.
                localCache.Remove(key + Cache_Expiration_Suffix);
            }
        }

        /// <summary>
        /// Clear all elements from cache..
        /// </summary>
        public static void ClearAll()
        {
            lock (lockObject)
            {
                var localCache = MemoryCache.Default;
                // The keys are copied into a list first, so the removals do not run while the
                // cache is being enumerated.
                var keys = localCache.Select(kvp => kvp.Key).ToList();
                foreach (string key in keys)
                {
                    // This removes every entry in MemoryCache.Default, including companion entries
                    // and entries added by other code through the default cache.
                    localCache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Get all cache item details
        /// </summary>
        /// <returns>Dictionary with cached items, null - value type is not yet supported..</returns>
        public static Dictionary<string, KeyValuePair<object, DateTimeOffset?>> GetCachedItems()
        {
            var allCachedItems = new Dictionary<string, KeyValuePair<object, DateTimeOffset?>>();
            var localCache = MemoryCache.Default;

            // Companion keys are filtered out and the rest sorted. A real key that happens to end
            // in the suffix would also be hidden.
            var keys = localCache.Select(kvp => kvp.Key).Where(key => !key.EndsWith(Cache_Expiration_Suffix)).Select(key => key).OrderBy(key => key).ToList();

            foreach (string key in keys)
            {

                // An entry can expire between listing the keys and reading it here, so a null
                // value is skipped.
                object o = localCache[key];

                if (o != null)
                {

                    DateTimeOffset? exp = null;

                    object expkey = localCache[key + Cache_Expiration_Suffix];

                    // The expiration stays null when the value has no companion entry, for example
                    // because it was added to MemoryCache.Default directly.
                    if (expkey != null)
                        exp = (DateTimeOffset)expkey;

                    var kvp = new KeyValuePair<object, DateTimeOffset?>(o, exp);

                    allCachedItems.Add(key, kvp);
                }
            }

            return allCachedItems;

        }

        /// <summary>
        /// Get cache items as html string
        /// </summary>
        public static string GetCachedItemsAsHtml()
        {


            StringBuilder sb = new StringBuilder();

            // Builds a table with one row per cached item. With no items, only the header row is
            // returned.
            sb.Append("<table id=\"tbl-cached-items\"><tr>");
            sb.Append("<th>Key</th><th>Type</th><th>Count</th><th>Absolute expiration</th>");
            sb.Append("</tr>");

            var items = CacheHelper.GetCachedItems();
            if (items != null && items.Count > 0)
            {

                foreach (var item in items)
                {

                    // The expiration is shown in server local time, as year-month-day
                    // hour:minute:second, or "N/A" when it is unknown.
                    var exp = item.Value.Value.HasValue ? item.Value.Value.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") : "N/A";
                    // Only ICollection values show a count. A List<string> holding 3 strings shows
                    // "3"; any other value shows "N/A".
                    var count = item.Value.Key is ICollection ? ((ICollection)item.Value.Key).Count.ToString() : "N/A";
                    sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>", item.Key, item.Value.Key.GetType().ToString(), count, exp);

                }
            }

            sb.Append("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// Get all cache items for a specific key.
        /// </summary>
        /// <param name="key"></param>
        public static List<string> GetCachedItems(string key)
        {

            if (String.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException("key");

            List<string> o = new List<string>();

            var localCache = MemoryCache.Default;
            var item = localCache[key];
            if (item != null)
            {
                // For a collection, one entry is added per element, holding that element's runtime
                // type name. Any other value gives a single entry with its own type name. A
                // missing key gives an empty list.
                if (item is ICollection)
                {
                    foreach (var o2 in ((ICollection)item))
                        o.Add(o2.GetType().ToString());
                }
                else
                {
                    o.Add(item.GetType().ToString());
                }
            }

            return o;
        }

        #region Private

        /// <summary>
        /// Appended to a key to name its companion entry, which holds the value's absolute
        /// expiration.
        /// </summary>
        private const string Cache_Expiration_Suffix = "_AbsoluteExpiration";

        /// <summary>
        /// Shared by the locked methods, so only one of them touches the cache at a time.
        /// GetCachedItems and the key-based overload read without it.
        /// </summary>
        private static object lockObject = new object();

        #endregion

    }
}
