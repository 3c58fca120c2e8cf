/*
 * Holds forms keyed by name for direct lookup. GetForm returns null for an unknown name instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public class FormCollection
    {
        private Dictionary<String, Form> formsList = new Dictionary<string, Form>();

        public void AddForm(Form form)
        {
            // A form with the same name replaces the earlier one. A null name throws
            // ArgumentNullException.
            formsList[form.Name] = form;
        }

        public Dictionary<String, Form>.ValueCollection GetForms()
        {
            // This is a live view of the dictionary, so forms added later show through it.
            return formsList.Values;
        }

        public Form GetForm(string formName)
        {
            if (formsList.ContainsKey(formName))
            {
                return formsList[formName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Counts distinct names, so adding two forms both named "a" gives 1.
        /// </summary>
        public int size()
        {
            return formsList.Count;
        }
    }
}
