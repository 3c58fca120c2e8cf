using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.GUI
{
    /// <summary>
    /// A modal editor of an object of type T shown as categories: a category without its own
    /// editor shows the object (or one of its properties) in a property grid, a category with an
    /// editor opens that editor on the named property.
    /// </summary>
    public abstract class ExpandingObjectEditor<T> : UITypeEditor where T : class
    {
        private class CategoryViewer
        {
            public UITypeEditor Editor;
            public string Title;
            public string PropertyName;
        }

        private readonly List<CategoryViewer> _viewers = new List<CategoryViewer>();

        protected void AddCategoryViewer(string title, string propertyName)
        {
            AddCategoryViewer(null, title, propertyName);
        }

        protected void AddCategoryViewer(UITypeEditor editor, string title, string propertyName)
        {
            _viewers.Add(new CategoryViewer { Editor = editor, Title = title, PropertyName = propertyName });
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            T edited = value as T;
            if (edited == null)
            {
                return value;
            }

            using (var form = new Form { Text = typeof(T).Name, Width = 500, Height = 450, StartPosition = FormStartPosition.CenterParent })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
                foreach (CategoryViewer viewer in _viewers)
                {
                    panel.Controls.Add(CreateViewer(viewer, edited, provider));
                }
                var ok = new Button { Text = Translation.GetString("OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(panel);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.ShowDialog();
            }
            return edited;
        }

        private static Control CreateViewer(CategoryViewer viewer, T edited, IServiceProvider provider)
        {
            var box = new GroupBox { Text = viewer.Title, Width = 460, Height = viewer.Editor == null ? 200 : 50 };
            PropertyDescriptor property = string.IsNullOrEmpty(viewer.PropertyName) ? null : TypeDescriptor.GetProperties(edited)[viewer.PropertyName];

            if (viewer.Editor == null)
            {
                object shown = property != null ? property.GetValue(edited) : edited;
                box.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = shown, ToolbarVisible = false, HelpVisible = false });
            }
            else if (property != null)
            {
                var edit = new Button { Text = "...", Dock = DockStyle.Fill };
                edit.Click += (s, e) =>
                {
                    object current = property.GetValue(edited);
                    object result = viewer.Editor.EditValue(new EditorContext(edited, property), provider, current);
                    SetValue(edited, property, current, result);
                };
                box.Controls.Add(edit);
            }
            return box;
        }

        /// <summary>
        /// A read-only list property is refilled in place; any other property is set.
        /// </summary>
        private static void SetValue(T edited, PropertyDescriptor property, object current, object result)
        {
            if (ReferenceEquals(current, result))
            {
                return;
            }
            var list = current as IList;
            if (property.IsReadOnly && list != null && !list.IsReadOnly && result is IEnumerable)
            {
                var items = ((IEnumerable)result).Cast<object>().ToList();
                list.Clear();
                foreach (object item in items)
                {
                    list.Add(item);
                }
            }
            else if (!property.IsReadOnly)
            {
                property.SetValue(edited, result);
            }
        }

        private class EditorContext : ITypeDescriptorContext
        {
            public EditorContext(object instance, PropertyDescriptor property)
            {
                Instance = instance;
                PropertyDescriptor = property;
            }

            public IContainer Container => null;
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public object GetService(Type serviceType) => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
        }
    }

    /// <summary>
    /// Edits a list of tag names, one name per line.
    /// </summary>
    public class TagContainerEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var tags = value as IEnumerable<string>;
            using (var form = new Form { Text = Translation.GetString("Tags"), Width = 400, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                var text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };
                if (tags != null)
                {
                    text.Lines = tags.ToArray();
                }
                var ok = new Button { Text = Translation.GetString("OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return value;
                }
                return text.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            }
        }
    }

    /// <summary>
    /// Edits the list of tags whose values are overridden at run time, one name per line.
    /// </summary>
    public class RuntimeOverrideTagContainerEditor : TagContainerEditor
    {
    }
}
