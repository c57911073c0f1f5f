/*
 * Serves fixed option lists for form fields, looked up by list id. A static dictionary maps each
 * id to a function that takes an optional dependant id and returns the options. Some functions
 * vary their output by that number, which they call company; the rest simply number the strings
 * from Lists. The dictionary is built on the first call and shared by every instance. GetAllLists
 * returns every list with no dependant id, while GetOptionLists returns only the requested ids,
 * computed for the caller's dependant id.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Services
{
    public class OptionListMock
    {

        /// <summary>
        /// Null until the first call to either public method builds it.
        /// </summary>
        private static Dictionary<string, Func<int?, Option[]>> functions = null;

        /// <summary>
        /// Get optionlists for documenttype.
        /// NOT: All documenttypes in DN will get everything.
        /// </summary>
        /// <param name="documentType"></param>
        /// <returns></returns>
        public List<OptionListResult> GetAllLists(string documentType)
        {
            // documentType is not read. Every key is returned in the dictionary's enumeration
            // order, each computed with a null dependant id. With null, agreementArea and mainRole
            // come back empty, location gives its second set, and workingTime gives only the
            // prompt and Daytime.
            if (functions == null) functions = CreateFunctions();

            var result = new List<OptionListResult>();
            foreach (var listName in functions.Keys)
            {
                result.Add(new OptionListResult { id = listName, optionslist = functions[listName](null) });
            }

            return result;
        }

        /// <summary>
        /// Get alla optionlist as results
        /// </summary>
        /// <param name="optionListParameters"></param>
        /// <returns></returns>
        public List<OptionListResult> GetOptionLists(OptionListParameters optionListParameters)
        {
            if (functions == null) functions = CreateFunctions();

            var result = new List<OptionListResult>();

            // Ids with no entry are skipped silently, so the result can be shorter than SelectIds.
            // An id repeated in SelectIds gives a repeated result.
            foreach (var listName in optionListParameters.SelectIds)
            {
                if (!functions.ContainsKey(listName))
                {
                    continue;
                }
                var func = functions[listName];
                if (func != null)
                    result.Add(new OptionListResult { id = listName, optionslist = func(optionListParameters.dependantId) });
            }
            return result;
        }

        private Dictionary<string, Func<int?, Option[]>> CreateFunctions()
        {
            var result = new Dictionary<string, Func<int?, Option[]>>();

            // Companies 1 to 4 get Teknikavtalet with id 1, company 5 gets Handels with id 2, and
            // any other value gets an empty list.
            result["agreementArea"] = (company) =>
            {
                var r = new List<Option>();

                if (company == 1 || company == 2 || company == 3 || company == 4) r.Add(new Option(1, "Teknikavtalet"));
                if (company == 5) r.Add(new Option(2, "Handels"));
                
                // A prompt with id 0 goes first only when more than one agreement applies.
                if (r.Count > 1) r.Insert(0, new Option(0, "Choose agreement area..."));

                return r.ToArray();
            };

            result["location"] = (company) =>
            {
                // In C#, null < 5 is false, so a null company gets the second set, while 0 and
                // negative values get the first. Both sets reuse ids 0 to 3 for different names.
                if (company < 5)
                    return new Option[]
                               {
                                   new Option(0, "Choose location(Serverside)"),
                                   new Option(1, "Building"),
                                   new Option(2, "Business Development"),
                                   new Option(3, "Environment")
                               };
                return new Option[]
                           {
                               new Option(0, "Choose location(Serverside)"),
                               new Option(1, "Finance & Administration"),
                               new Option(2, "Future Technologies"),
                               new Option(3, "Marketing")
                           };
            };

            result["workingTime"] = (company) =>
            {
                var r = new List<Option>();

                r.Add(new Option(0, "Choose working time..."));
                r.Add(new Option(1, "Daytime"));
                // Every company gets the prompt and Daytime; only company 3 also gets the shift
                // options, ids 2 to 8.
                if (company == 3)
                {
                    r.Add(new Option(2, "AM shift"));
                    r.Add(new Option(3, "PM shift"));
                    r.Add(new Option(4, "Evenings"));
                    r.Add(new Option(5, "Night"));
                    r.Add(new Option(6, "Weekend"));
                    r.Add(new Option(7, "Two-shift, even weeks AM"));
                    r.Add(new Option(8, "Two-shift, odd weeks AM"));
                }

                return r.ToArray();
            };

            result["mainRole"] = (company) =>
            {
                var r = new List<Option>();

                // Companies 1 to 5 get the prompt and White-collar worker, and companies 3 and 5
                // also get Blue-collar worker. Any other value, including null, gets nothing.
                if (company >= 1 && company <= 5)
                {
                    r.Add(new Option(0, "Choose main role..."));
                    r.Add(new Option(1, "White-collar worker"));
                }
                if (company == 3 || company == 5) r.Add(new Option(2, "Blue-collar worker"));

                return r.ToArray();
            };

            // The remaining lists give the same options whatever dependant id they receive,
            // numbering their strings from 0.
            result["company"] = StringArrayToOptionArray(Lists.companies);
            result["title"] = StringArrayToOptionArray(Lists.titles);
            result["privCountry"] = StringArrayToOptionArray(Lists.countries);
            result["role"] = StringArrayToOptionArray(Lists.roles);
            result["gender"] = StringArrayToOptionArray(Lists.gender);
            result["typeOfEmployment"] = StringArrayToOptionArray(Lists.typeOfEmployment);
            result["role"] = StringArrayToOptionArray(Lists.roles);
            // The ids are positions, not day counts: 25 is id 0, 28 is id 1 and 30 is id 2.
            result["vacationDays"] = StringArrayToOptionArray(new[] { "25", "28", "30" });
            result["creditCard"] = StringArrayToOptionArray(Lists.creditcards);

            return result;
        }

        /// <summary>
        /// Returns a function that builds a new array on every call, with ids 0, 1, 2 and so on in
        /// array order. The options are the same for any dependant id.
        /// </summary>
        private Func<int?, Option[]> StringArrayToOptionArray(string[] optionstrings)
        {
            Func<int?, Option[]> f = parameter => {
                                                           int id = 0;
                                                           var r = new List<Option>();
                                                           foreach (var a in optionstrings)
                                                           {
                                                               r.Add(new Option(id++, a));
                                                           }
                                                           return r.ToArray();
                                                       };
            return f;
        }

    }
}
