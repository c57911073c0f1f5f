/*
 * Plain mutable data class with lowercase property names, holding text fields, string arrays for
 * tags and contacts, optional start and end dates, whole-number hours and a decimal price.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.SearchManager
{
    class AdModel
    {
        public string guid { get; set; }
        public string title { get; set; }
        public string category { get; set; }
        public string type { get; set; }
        public string[] tags { get; set; }

        /// <summary>
        /// Nullable, so either date may be absent.
        /// </summary>
        public DateTime? endDate { get; set; }
        public DateTime? startDate { get; set; }

        public string location { get; set; }
        public int hours { get; set; }

        public decimal price { get; set; }

        public string body { get; set; }

        public string[] contacts { get; set; }

        public string region { get; set; }
        public string summary { get; set; }
    }
}
