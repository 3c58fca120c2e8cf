/*
 * Groups plugin controls into named categories. A category is created the first time its name is
 * seen, and later names match it case-insensitively. Both the category list and each category's
 * control list are exposed only as read-only wrappers. ControlTypeList fills each
 * ControlCategory's internal list directly.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    public class ControlTypeList : IControlTypeList
    {
        List<IControlCategory> m_lstControlCategories = new List<IControlCategory>();
        public void AddControlType(IControl control, string category)
        {
            try
            {
                ControlCategory actualCategory = null;
                // The cast is valid because this method adds only ControlCategory instances to the
                // list.
                foreach (ControlCategory cat in m_lstControlCategories)
                {
                    // "Paint" and "paint" share one category, and its Name keeps the spelling that
                    // was added first.
                    if (cat.Name.ToLower() == category.ToLower())
                    {
                        actualCategory = cat;
                        break;
                    }
                }
                if (actualCategory == null)
                {
                    actualCategory = new ControlCategory(category);
                    m_lstControlCategories.Add(actualCategory);
                }
                // Duplicates are not filtered, so adding the same control twice lists it twice.
                actualCategory.m_lstControls.Add(control);
            }
            catch (Exception e)
            {
                // On any exception the control is not added. Execution breaks only when a debugger
                // is attached.
                Logger.Internal.LogException(e);
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
            }
        }

        public IList<IControlCategory> Categories
        {
            // AsReadOnly wraps the live list, so categories added later still show through.
            get { return m_lstControlCategories.AsReadOnly(); }
        }
    }

    public class ControlCategory : IControlCategory
    {
        string m_strName;
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        internal List<IControl> m_lstControls = new List<IControl>();
        public IList<IControl> Controls
        {
            get { return m_lstControls.AsReadOnly(); }
        }

        public ControlCategory(string name)
        {
            m_strName = name;
        }
    }
}
