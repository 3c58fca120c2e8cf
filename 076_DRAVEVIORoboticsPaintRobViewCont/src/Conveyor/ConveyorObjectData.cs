/*
 * Describes conveyor items for design-time setup and stores a whole list of them as one string.
 * ConveyorObjectData holds an item's header, position signal, three signals with headers, colour,
 * width, image and style. ConveyorObjectDataConverter turns a List<ConveyorObjectData> into a
 * string of '|'-ended records made of ';'-separated fields, and back again, escaping separators
 * inside text fields. ConveyorObjectEditor opens a modal form on copies of the list, bound to the
 * data source found on the edited object, and returns the form's items only when the form closes
 * with OK.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
  public class ConveyorObjectData
  {
    private IDataSource _dataSource;

    public ConveyorObjectData()
    {
      // Defaults for a new item: an opaque light grey background and a width of 100.
      Background = Color.FromArgb(255, 224, 224, 224);
      Width = 100;
    }

    [DesignerVisible(true)]
    public Color Background { get; set; }

    [DesignerVisible(true)]
    public int Width { get; set; }

    /// <summary>
    /// Callers can only read this; it is set through SetDataSource, which the editor calls on each
    /// item before copying it.
    /// </summary>
    [DesignerVisible(true)]
    public IDataSource DataSource
    {
      get
      {
        return _dataSource;
      }
    }

    [DesignerVisible(true)]
    public ConveyorObjectStyle Style { get; set; }

    public string Header { get; set; }

    [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(UITypeEditor))]
    public string PositionSignal { get; set; }

    [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(UITypeEditor))]
    public string Signal1 { get; set; }

    [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(UITypeEditor))]
    public string Signal2 { get; set; }

    [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(UITypeEditor))]
    public string Signal3 { get; set; }

    [DesignerVisible(true)]
    [DefaultValue(typeof(Image), null)]
    public Image ConveyorObjectImage { get; set; }

    public string SignalHeader1 { get; set; }

    public string SignalHeader2 { get; set; }

    public string SignalHeader3 { get; set; }

    public override string ToString()
    {
      // An item with no header is shown as "Empty".
      if (Header == null)
      {
        return "Empty";
      }
      else
      {
        return Header;
      }
    }

    internal ConveyorObjectData Copy()
    {
      // Every field is taken over as it is, including the data source. The copy refers to the same
      // Image object as the source item.
      return new ConveyorObjectData()
      {
        Header = Header,
        PositionSignal = PositionSignal,
        Signal1 = Signal1,
        Signal2 = Signal2,
        Signal3 = Signal3,
        SignalHeader1 = SignalHeader1,
        SignalHeader2 = SignalHeader2,
        SignalHeader3 = SignalHeader3,
        _dataSource = DataSource,
        Background = Background,
        Width = Width,
        ConveyorObjectImage = ConveyorObjectImage,
        Style = Style
      };
    }

    internal void SetDataSource(IDataSource dataSource)
    {
      _dataSource = dataSource;
    }
  }

  internal class ConveyorObjectDataConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
      {
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        // Each non-blank record becomes one item, in the order the records appear in the string.
        List<ConveyorObjectData> l = new List<ConveyorObjectData>();
        // Records are separated by '|' and fields by ';'; one that follows an odd number of '\'
        // is part of a text field (see Escape). The writer ends every record with '|', so the
        // trailing empty piece is skipped by the blank check.
        foreach (string s in Regex.Split((string)value, @"(?<=(?<!\\)(?:\\\\)*)\|"))
        {
          if (!string.IsNullOrWhiteSpace(s))
          {
            // Each field is unescaped after splitting, so separators written as \; or \| come back
            // as plain characters.
            var items = Array.ConvertAll(Regex.Split(s, @"(?<=(?<!\\)(?:\\\\)*);"), Unescape);
            // The first eight fields are indexed directly, so a record needs at least eight;
            // fields nine to twelve are read only when present.
            ConveyorObjectData cnvObjData = new ConveyorObjectData()
            {
              Header = items[0],
              PositionSignal = items[1],
              Signal1 = items[2],
              SignalHeader1 = items[3],
              Signal2 = items[4],
              SignalHeader2 = items[5],
              Signal3 = items[6],
              SignalHeader3 = items[7],
            };

            if (items.Length >= 9)
            {
              // The colour is in the HTML form written by ColorTranslator.ToHtml in ConvertTo.
              cnvObjData.Background = ColorTranslator.FromHtml(items[8]);
            }

            if (items.Length >= 10)
            {
              cnvObjData.Width = int.Parse(items[9]);
            }

            if ((items.Length >= 11) && (!string.IsNullOrWhiteSpace(items[10])))
            {
              try
              {
                // A field that is not valid Base64, or not a readable image, is logged and leaves
                // the item without an image; the rest of the record still loads.
                byte[] bytes = Convert.FromBase64String(items[10]);
                cnvObjData.ConveyorObjectImage = ByteArrayToImage(bytes);
              }
              catch (Exception e)
              {
                PluginAPI.Logger.Internal.LogExceptionAsDebug(e);
              }
            }

            if ((items.Length >= 12) && (!string.IsNullOrWhiteSpace(items[11])))
            {
              ConveyorObjectStyle s1 = ConveyorObjectStyle.BackgroundColor;
              // If the name does not parse, TryParse sets s1 to the enum's zero value, and Style
              // receives that value.
              Enum.TryParse<ConveyorObjectStyle>(items[11], out s1);
              cnvObjData.Style = s1;
            }

            l.Add(cnvObjData);
          }
        }
        return l;
      }
      // Values that are not strings go to the base converter.
      return base.ConvertFrom(context, culture, value);
    }

    // A ';' or '|' in a text field is written as "\;" or "\|", and the '\'s just before it or at
    // the field's end are doubled; text without them is written as it is.
    private static string Escape(string text)
    {
      // Example: a;b becomes a\;b, and a field ending in one backslash, x\, becomes x\\, so the
      // ';' delimiter after it is not read as escaped. A backslash followed by any other character
      // stays single.
      return text == null ? null : Regex.Replace(text, @"(\\*)([;|]|\z)", m => m.Groups[1].Value + m.Value.Replace(";", "\\;").Replace("|", "\\|"));
    }

    private static string Unescape(string text)
    {
      // Halves every backslash run that stands before ';', '|' or the field's end, so x\\ becomes
      // x\ and a\;b becomes a;b. In text written by Escape, a run before a separator kept inside
      // the field has an odd length and a run at the end has an even length, so halving with
      // truncation restores the original.
      return Regex.Replace(text, @"\\+(?=[;|]|\z)", m => new string('\\', m.Length / 2));
    }

    private byte[] ImageToByteArray(Image imageIn)
    {
      MemoryStream ms = new MemoryStream();
      // Always encoded as GIF, whatever the image's own format, so a reloaded image is the GIF
      // version.
      imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
      return ms.ToArray();
    }

    private Image ByteArrayToImage(byte[] byteArrayIn)
    {
      // Throws on bytes that are not a readable image; ConvertFrom catches and logs this.
      MemoryStream ms = new MemoryStream(byteArrayIn);
      Image returnImage = Image.FromStream(ms);
      return returnImage;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Field order here must match ConvertFrom exactly: header, position signal, three
    /// signal/header pairs, colour, width, image, style. A ';' or '|' inside a text field is
    /// escaped, so it does not shift the later fields on reload.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        // A null value, or any value that is not a List<ConveyorObjectData>, is written as (null).
        if (value == null)
        {
          return "(null)";
        }
        else
        {
          List<ConveyorObjectData> l = value as List<ConveyorObjectData>;
          if (l != null)
          {
            StringBuilder s = new StringBuilder();
            foreach (var o in l)
            {
              s.Append(Escape(o.Header));
              s.Append(";");
              s.Append(Escape(o.PositionSignal));
              s.Append(";");
              s.Append(Escape(o.Signal1));
              s.Append(";");
              s.Append(Escape(o.SignalHeader1));
              s.Append(";");
              s.Append(Escape(o.Signal2));
              s.Append(";");
              s.Append(Escape(o.SignalHeader2));
              s.Append(";");
              s.Append(Escape(o.Signal3));
              s.Append(";");
              s.Append(Escape(o.SignalHeader3));
              s.Append(";");
              // Colour, width, image and style skip Escape, because HTML colour text, numbers,
              // Base64 and enum names contain no ';' or '|'.
              s.Append(ColorTranslator.ToHtml(o.Background));
              s.Append(";");
              s.Append(o.Width);
              s.Append(";");
              // With no image the field stays empty, and ConvertFrom skips it as blank.
              if (o.ConveyorObjectImage != null)
              {
                byte[] bytes = ImageToByteArray(o.ConveyorObjectImage);
                s.Append(Convert.ToBase64String(bytes));
              }
              s.Append(";");
              s.Append(o.Style.ToString());
              // Every record, the last one included, ends with '|'.
              s.Append("|");
            }
            return s.ToString();
          }
          else
          {
            return "(null)";
          }
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  internal class ConveyorObjectEditor : UITypeEditor
  {
    private IWindowsFormsEditorService m_EditorService;

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // A value that is not a list is treated as empty here. If no editor service or data source
      // is found, the original value is still returned unchanged.
      List<ConveyorObjectData> lItems = value as List<ConveyorObjectData>;
      if (lItems == null)
      {
        lItems = new List<ConveyorObjectData>();
      }

      if ((lItems != null) && (context != null) && (context.Instance != null) && (provider != null))
      {
        m_EditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        if (m_EditorService != null)
        {
          // Only properties marked DesignerVisible(true) are searched, and the first whose value
          // is an IDataSource is used. If there is none, no dialog is shown.
          foreach (PropertyDescriptor ps in TypeDescriptor.GetProperties(context.Instance, new Attribute[] { new DesignerVisible(true) }))
          {
            if (ps.GetValue(context.Instance) is IDataSource)
            {
              IDataSource ds = ps.GetValue(context.Instance) as IDataSource;
              ConveyorObjectEditorForm ceditor = new ConveyorObjectEditorForm();
              List<ConveyorObjectData> tmpItems = new List<ConveyorObjectData>();
              foreach (ConveyorObjectData cnvObjData in lItems)
              {
                // This sets the data source on the original item as well, before the item is
                // copied for the form.
                cnvObjData.SetDataSource(ds);
                tmpItems.Add(cnvObjData.Copy());
              }
              ceditor.Databind(tmpItems, ds);
              // Any result other than OK returns the original list, so edits made to the copies in
              // the form are dropped.
              if (m_EditorService.ShowDialog(ceditor) == System.Windows.Forms.DialogResult.OK)
              {
                return ceditor.GetItems();
              }
              return lItems;
            }
          }
        }
      }
      return value;
    }
  }
}
