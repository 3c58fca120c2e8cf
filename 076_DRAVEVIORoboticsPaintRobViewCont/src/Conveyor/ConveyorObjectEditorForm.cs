using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
  /// <summary>
  /// Dialog that edits the conveyor's object list: the objects in order on the left, the selected
  /// object's properties on the right; objects can be added, removed and moved. New objects read
  /// their signals from the conveyor's data source.
  /// </summary>
  internal class ConveyorObjectEditorForm : Form
  {
    private readonly ListBox _list = new ListBox();
    private readonly PropertyGrid _properties = new PropertyGrid();
    private List<ConveyorObjectData> _items = new List<ConveyorObjectData>();
    private IDataSource _dataSource;

    public ConveyorObjectEditorForm()
    {
      Text = "Conveyor objects";
      Width = 640;
      Height = 480;
      StartPosition = FormStartPosition.CenterParent;

      var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
      var add = new Button { Text = "Add" };
      var remove = new Button { Text = "Remove" };
      var up = new Button { Text = "Up" };
      var down = new Button { Text = "Down" };
      add.Click += (s, e) => AddItem();
      remove.Click += (s, e) => RemoveSelected();
      up.Click += (s, e) => MoveSelected(-1);
      down.Click += (s, e) => MoveSelected(1);
      buttons.Controls.AddRange(new Control[] { cancel, ok, down, up, remove, add });
      AcceptButton = ok;
      CancelButton = cancel;

      _list.Dock = DockStyle.Left;
      _list.Width = 200;
      _list.SelectedIndexChanged += (s, e) => _properties.SelectedObject = _list.SelectedItem;
      _properties.Dock = DockStyle.Fill;
      _properties.PropertyValueChanged += (s, e) => RefreshList(_list.SelectedIndex);

      Controls.Add(_properties);
      Controls.Add(_list);
      Controls.Add(buttons);
    }

    public void Databind(List<ConveyorObjectData> items, IDataSource dataSource)
    {
      _items = items ?? new List<ConveyorObjectData>();
      _dataSource = dataSource;
      RefreshList(_items.Count > 0 ? 0 : -1);
    }

    public List<ConveyorObjectData> GetItems()
    {
      return _items;
    }

    internal void AddItem()
    {
      var item = new ConveyorObjectData();
      item.SetDataSource(_dataSource);
      _items.Add(item);
      RefreshList(_items.Count - 1);
    }

    internal void RemoveSelected()
    {
      int index = _list.SelectedIndex;
      if (index < 0)
      {
        return;
      }
      _items.RemoveAt(index);
      RefreshList(Math.Min(index, _items.Count - 1));
    }

    internal void MoveSelected(int step)
    {
      int index = _list.SelectedIndex;
      int target = index + step;
      if (index < 0 || target < 0 || target >= _items.Count)
      {
        return;
      }
      ConveyorObjectData item = _items[index];
      _items.RemoveAt(index);
      _items.Insert(target, item);
      RefreshList(target);
    }

    private void RefreshList(int selected)
    {
      _list.BeginUpdate();
      _list.Items.Clear();
      foreach (ConveyorObjectData item in _items)
      {
        _list.Items.Add(item);
      }
      _list.EndUpdate();
      _list.SelectedIndex = selected;
      _properties.SelectedObject = selected >= 0 ? _items[selected] : null;
    }
  }
}
