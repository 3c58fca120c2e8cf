using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    /// <summary>
    /// Class that represents an HTML form element.
    /// </summary>
    public class Form : FormFieldCollection
    {

        /// <summary>
        /// Several fieldsets may share a name, so each name maps to a list kept in insertion order.
        /// </summary>
        private Dictionary<String, List<FieldSet>> fieldSetMap = new Dictionary<string, List<FieldSet>>();

        public Form(String name, String action, string method, string enctype)
        {
            Name = name;
            Action = action;
            Method = method;
            EncType = enctype;
        }

        /// <summary>
        /// The name of this form.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// The type name of this form.
        /// </summary>
        public String TypeName { get; set; }

        /// <summary>
        /// HTTP method.
        /// </summary>
        public String Method { get; set; }

        /// <summary>
        /// The action link of this form.
        /// </summary>
        public String Action { get; set; }

        /// <summary>
        /// ENCTYPE attribute of form. Relevant to multipart form data requests.
        /// </summary>
        public String EncType { get; set; }

        /// <summary>
        /// Get file form field in this form (if any). (A form with a form field of type file - 
        /// have to be multipart!)
        /// </summary>
        public FormField GetFileFormField()
        {
            foreach (String key in formFieldsMap.Keys)
            {
                // Checks only the first field under each name. A file field that shares its name
                // with an earlier field is not found.
                if (formFieldsMap[key][0].FieldType.Equals(FormFieldType.FILE))
                {
                    return formFieldsMap[key][0];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first occurring form field that contains the specified name.
        /// </summary>
        public FormField GetNamedFormField(String name)
        {
            if (!formFieldsMap.ContainsKey(name))
            {
                return null;
            }
            else
            {
                return formFieldsMap[name][0];
            }
        }

        /// <summary>
        /// Returns a list of all form fields that contains the specified name.
        /// </summary>
        public List<FormField> GetNamedFormFields(String name)
        {
            // Returns the live internal list rather than a copy. Changes to it alter the form.
            if (!formFieldsMap.ContainsKey(name))
            {
                return null;
            }
            else
            {
                return formFieldsMap[name];
            }
        }

        /// <summary>
        /// Returns a copy of the list of all form fields in this 
        /// form that are hidden. Returns an empty list if there are no.
        /// </summary>
        public List<FormField> GetAllHiddenFormFields()
        {
            List<FormField> hiddenFields = new List<FormField>();

            // Fieldset fields come first, then the form's own. Because the parser adds fieldset
            // fields to both, such fields can appear twice.
            foreach (FieldSet fieldSet in GetFieldSets())
            {
                hiddenFields.AddRange(fieldSet.GetHiddenFormFields());
            }
            hiddenFields.AddRange(GetHiddenFormFields());

            return hiddenFields;
        }

        /// <summary>
        /// Returns a list of all form fields in this form that are inputs.  
        /// </summary>
        public List<FormField> GetAllInputFormFields()
        {
            List<FormField> inputFields = new List<FormField>();

            foreach (FieldSet fieldSet in GetFieldSets())
            {
                inputFields.AddRange(fieldSet.GetInputFormFields());
            }

            inputFields.AddRange(GetInputFormFields());

            return inputFields;
        }

        /// <summary>
        /// Returns a list of all form fields in this form that are checkboxes.
        /// </summary>
        public List<FormField> GetAllCheckboxFormFields()
        {
            List<FormField> checkboxFields = new List<FormField>();

            foreach (FieldSet fieldSet in GetFieldSets())
            {
                checkboxFields.AddRange(fieldSet.GetCheckboxFormFields());
            }

            checkboxFields.AddRange(GetCheckboxFormFields());

            return checkboxFields;
        }

        /// <summary>
        /// Returns a list of all form fields in this form that are selects.
        /// </summary>
        public List<FormField> GetAllSelectFormFields()
        {
            List<FormField> selectFields = new List<FormField>();

            foreach (FieldSet fieldSet in GetFieldSets())
            {
                selectFields.AddRange(fieldSet.GetSelectFormFields());
            }

            selectFields.AddRange(GetSelectFormFields());

            return selectFields;
        }

        //       fieldsets

        public void AddFieldSet(FieldSet fieldSet)
        {
            // Fieldsets without a name are silently dropped.
            if (fieldSet.Name != null && !fieldSetMap.ContainsKey(fieldSet.Name))
            {
                fieldSetMap[fieldSet.Name] = new List<FieldSet>();
            }
            if (fieldSet.Name != null)
            {
                fieldSetMap[fieldSet.Name].Add(fieldSet);
            }
        }

        /// <summary>
        /// Returns a list of field set elements in this form.
        /// </summary>
        public List<FieldSet> GetFieldSets()
        {
            // Order follows the dictionary enumeration of names, then insertion order within each
            // name.
            List<FieldSet> fieldSetLists = new List<FieldSet>();

            foreach (List<FieldSet> fieldSetList in fieldSetMap.Values)
            {
                fieldSetLists.AddRange(fieldSetList);
            }

            return fieldSetLists;
        }

        /// <summary>
        /// Get the first field set with given name
        /// </summary>
        public FieldSet GetFieldSet(String name)
        {
            if (fieldSetMap.ContainsKey(name))
            {
                return fieldSetMap[name][0];
            }
            else
            {
                return null;
            }
        }
    }
}
