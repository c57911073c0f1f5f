/*
 * Maps a workflow shape-type identifier, given as a GUID string, to the content-type name that
 * derived parsers work with. Several content types are reached from two different identifiers, for
 * example FlowFormTab, datasource, service, FlowFormGroup, FlowFormField and FlowFormValue. Any
 * identifier not listed yields null.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    /// <summary>
    /// Holds no state, only the shared lookup, so any derived parser can call it freely.
    /// </summary>
    public abstract class AbstractParser
    {

        /// <summary>
        /// Branches are tried in order and the first match wins. String.Equals compares ordinally
        /// and case-sensitively, so the same GUID written in uppercase or wrapped in braces matches
        /// nothing. A null argument also matches nothing, because Equals on a literal with null
        /// returns false.
        /// </summary>
        protected string getContentType(String shapeTypeGuid)
        {
            if ("e53cd784-613b-43d9-8ab6-5cd62c059341".Equals(shapeTypeGuid))
            {
                return "FlowFormTab";
            }
            else if ("85b2aa30-a521-4a5a-bcbc-de1548b03e3b".Equals(shapeTypeGuid))
            {
                return "datasource";
            }
            else if ("559a86fd-6f08-4745-a045-79d19dab7021".Equals(shapeTypeGuid))
            {
                return "service";
            }
            else if ("2927b762-f294-49dc-ace4-6a2df3959b37".Equals(shapeTypeGuid))
            {
                return "FlowFormGroup";
            }
            else if ("3a0d3af4-04ab-48a8-9e5f-e19f7177ee16".Equals(shapeTypeGuid))
            {
                return "FlowFormField";
            }
            else if ("63f41cce-e00b-45a8-a737-3bf37ecc0f0c".Equals(shapeTypeGuid))
            {
                return "Pil";
            }
            else if ("ac53c971-4947-41c8-9e69-f04b72f3a226".Equals(shapeTypeGuid))
            {
                return "FlowFormValue";
            }
            else if ("05ad53a9-6a4b-4e99-8494-be8323637a49".Equals(shapeTypeGuid))
            {
                return "FlowFormTab";
            }
            else if ("f093d883-cf16-498f-a2c6-6daf7714269d".Equals(shapeTypeGuid))
            {
                return "FlowFormForm";
            }
            else if ("a5ca6c40-0ef2-47e7-9b46-1c08ef8f2a46".Equals(shapeTypeGuid))
            {
                return "datasource";
            }
            else if ("d6493697-ba86-466a-8b47-6bf57426c431".Equals(shapeTypeGuid))
            {
                return "service";
            }
            else if ("f6d69847-31c5-47f3-9151-8b6de83d8564".Equals(shapeTypeGuid))
            {
                return "FlowFormGroup";
            }
            else if ("6fe65e9d-9351-48cd-b750-60acf33c4fcd".Equals(shapeTypeGuid))
            {
                return "FlowFormValue";
            }
            else if ("3757362c-f1f8-4eb7-afed-a53c05904d3e".Equals(shapeTypeGuid))
            {
                return "FlowFormField";
            }
            else if ("92294cca-d8de-4b4d-9406-e813cf3e06be".Equals(shapeTypeGuid))
            {
                return "FlowFormDashboardIcon";
            }
            // Null marks an unrecognised shape type, so callers must check for it rather than
            // expect an empty name.
            return null;
        }
    }
}
