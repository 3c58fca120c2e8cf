/*
 * Groups form fields by name and keeps every field added under the same name in insertion order.
 * Each query walks the groups and lets the first field of a group decide whether the whole group
 * belongs in its result, so the type of the first field added under a name governs how that name
 * is classified. Subclasses reach the shared map directly through the protected field.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public abstract class FormFieldCollection
    {
        /// <summary>
        /// Keyed by field name. AddFormField creates a list only in the same call that adds its
        /// first field, which the [0] reads below rely on.
        /// </summary>
        protected Dictionary<string, List<FormField>> formFieldsMap = new Dictionary<string, List<FormField>>();

        /// <summary>
        /// A second field with an existing name is appended to that name's list rather than
        /// replacing the first: two fields named 'mode' give one key holding both.
        /// </summary>
        public void AddFormField(FormField ff)
        {
            if (!formFieldsMap.ContainsKey(ff.Name))
            {
                formFieldsMap[ff.Name] = new List<FormField>();
            }

            formFieldsMap[ff.Name].Add(ff);
        }

        /// <summary>
        /// Returns null when the name is absent or when the first field under it is not TEXT. Later
        /// fields under the same name are not inspected.
        /// </summary>
        public InputFormField GetFirstInputFormField(string name)
        {
            if (formFieldsMap.ContainsKey(name))
                if (formFieldsMap[name][0].FieldType.Equals(FormFieldType.TEXT))
                    return (InputFormField) formFieldsMap[name][0];
            return null;
        }

        /// <summary>
        /// Builds a new list on each call. It holds every group whose first field is not HIDDEN, so
        /// groups of every other type are included.
        /// </summary>
        public List<FormField> GetFormFields()
        {
            List<FormField> ffl = new List<FormField>();
            foreach (var key in formFieldsMap.Keys)
            {
                if (!formFieldsMap[key][0].FieldType.Equals(FormFieldType.HIDDEN))
                    ffl.AddRange(formFieldsMap[key]);
            }

            return ffl;
        }

        /// <summary>
        /// Same walk as GetFormFields, but keeps only groups led by a TEXT field. An InputFormField
        /// built with another type is therefore sorted under that type instead.
        /// </summary>
        public List<FormField> GetInputFormFields()
        {
            List<FormField> ffl = new List<FormField>();
            foreach (var key in formFieldsMap.Keys)
            {
                if (formFieldsMap[key][0].FieldType.Equals(FormFieldType.TEXT))
                    ffl.AddRange(formFieldsMap[key]);
            }

            return ffl;
        }

        /// <summary>
        /// Returns the groups led by a HIDDEN field, the same groups GetFormFields leaves out.
        /// </summary>
        public List<FormField> GetHiddenFormFields()
        {
            List<FormField> ffl = new List<FormField>();
            foreach (var key in formFieldsMap.Keys)
            {
                if (formFieldsMap[key][0].FieldType.Equals(FormFieldType.HIDDEN))
                    ffl.AddRange(formFieldsMap[key]);
            }

            return ffl;
        }

        public List<FormField> GetCheckboxFormFields()
        {
            List<FormField> ffl = new List<FormField>();
            foreach (var key in formFieldsMap.Keys)
            {
                if (formFieldsMap[key][0].FieldType.Equals(FormFieldType.CHECKBOX))
                    ffl.AddRange(formFieldsMap[key]);
            }

            return ffl;
        }

        public List<FormField> GetSelectFormFields()
        {
            List<FormField> ffl = new List<FormField>();
            foreach (var key in formFieldsMap.Keys)
            {
                if (formFieldsMap[key][0].FieldType.Equals(FormFieldType.SELECT))
                    ffl.AddRange(formFieldsMap[key]);
            }

            return ffl;
        }

        /// <summary>
        /// Matching uses exact, case-sensitive string equality, and fields with no class name are
        /// skipped. For each matching field, the whole list under its name is appended, once per
        /// matching field in that list.
        /// </summary>
        public List<FormField> GetFormFieldsWithClass(string className)
        {
            List<FormField> ffl = new List<FormField>();
            foreach (var key in formFieldsMap.Keys)
            {
                foreach (var ff in formFieldsMap[key])
                {
                    if (ff.ClassName != null && ff.ClassName.Equals(className))
                        ffl.AddRange(formFieldsMap[key]);
                }
            }

            return ffl;
        }

        /// <summary>
        /// Returns the first field added under the name, or null when nothing was added under it.
        /// </summary>
        public FormField GetFormField(string name)
        {
            if (formFieldsMap.ContainsKey(name))
            {
                return formFieldsMap[name][0];
            }

            return null;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so adding to or removing from it changes the
        /// collection. Returns null when the name is unknown.
        /// </summary>
        public List<FormField> GetFormFields(string name)
        {
            if (formFieldsMap.ContainsKey(name))
            {
                return formFieldsMap[name];
            }

            return null;
        }
    }
}
