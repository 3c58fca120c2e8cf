/*
 * Mediates between the trigger dialog and trigger data. Databind must run first, because
 * CreateTable, GetTags and GetSelectedDataSource read the stored list. ShowDialog builds a
 * TriggerForm and hands it this controller, which supplies operators, tags, action names, new
 * actions and the starting table. After the dialog closes, GetTriggers builds a fresh TriggerList
 * from the form's grid rows. The edited list passed in is never rebuilt in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Operator;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI
{    
    internal class TriggerFormController
    {
        /// <summary>
        /// Used only to list operator names; GetOperator builds new instances instead of reusing
        /// these.
        /// </summary>
        private readonly List<Operator.Operator> _operators = new List<Operator.Operator>();
        private TriggerForm _triggerForm;

        private TriggerList _triggers;

        private ControlBase _triggerControl;
        private List<IDataSource> _dataSources;
        private IDataSource _selectedDataSource;
        
        public TriggerFormController()
        {
            _operators.Add(new EqualsOperator());
            _operators.Add(new NotEqualToOperator());
            _operators.Add(new GreaterThanOperator());
            _operators.Add(new LessThanOperator());
        }

        public List<IDataSource> DataSources
        {
            get { return _dataSources; }
        }

        public ControlBase TriggerControl
        {
            get { return _triggerControl; }
            protected set { _triggerControl = value; }
        }

        internal void Databind(ControlBase control, TriggerList triggers, List<IDataSource> dataSources)
        {
            _dataSources = dataSources;
            _triggers = triggers;
            TriggerControl = control;
            // The list is updated with the data sources before each trigger is bound to the
            // control and list.
            _triggers.TriggerEditUpdate(dataSources);

            foreach (Trigger trigger in triggers)
            {
                trigger.Databind(control, triggers);
            }
        }

        internal DialogResult ShowDialog()
        {
            _triggerForm = new TriggerForm();
            _triggerForm.Databind(this);

            return _triggerForm.ShowDialog();
        }

        internal TriggerList GetTriggers()
        {
            if (_triggerForm == null)
            {
                // If the dialog was never shown there are no rows, so an empty list is returned.
                return new TriggerList();
            }
            return GetTriggers(_triggerForm.GetRows());
        }

        internal List<string> GetOperators()
        {
            var operators = new List<string>();

            foreach (Operator.Operator op in _operators)
            {
                operators.Add(op.Name);
            }

            return operators;
        }

        internal IEnumerable<string> GetTags()
        {
            var tags = new List<string>();

            // Tags from the selected source and from the list's own source are both appended, so
            // the same source chosen twice yields each tag twice.
            if (_selectedDataSource != null && _selectedDataSource.MetaData != null)
            {
                tags.AddRange(_selectedDataSource.MetaData.Tags);
            }

            if(_triggers != null && _triggers.DataSource != null && _triggers.DataSource.MetaData != null)
            {
                tags.AddRange(_triggers.DataSource.MetaData.Tags);
            }
            
            return tags;
        }

        internal void SetDataSource(IDataSource dataSource)
        {
            _selectedDataSource = dataSource;
            // Requires ShowDialog to have created the form; the form is re-bound so it reflects
            // the new source.
            _triggerForm.Databind(this);
        }

        private TriggerList GetTriggers(IEnumerable rows)
        {
            var triggers = new TriggerList();
            // A source picked in the dialog takes precedence; otherwise the list keeps its
            // previous source name.
            if (_selectedDataSource != null)
            {
                triggers.DataSourceName = _selectedDataSource.Name;    
            }
            else
            {
                triggers.DataSourceName = _triggers.DataSourceName;
            }
            
            foreach (DataGridViewRow row in rows)
            {
                // Rows whose tag cell is empty are skipped; a value that is not an EmptyAction
                // becomes a null action.
                if (row.Cells["colTag"].Value != null)
                {
                    EmptyAction action = row.Cells["colTag"].Value as EmptyAction;
                    object value = row.Cells["Value"].Value;

                    // The operation and signal cells must be non-null, or ToString throws.
                    Operator.Operator op = GetOperator(row.Cells["colOperation"].Value.ToString());
                    op.TriggerValue = value;

                    triggers.Add(new Trigger(row.Cells["colSignal"].Value.ToString(), op, action));
                }
            }

            return triggers;
        }

        /// <summary>
        /// Any unrecognised name, such as "==" or an empty string, falls back to EqualsOperator.
        /// </summary>
        public Operator.Operator GetOperator(string operatorName)
        {
            if (operatorName == ">")
                return new GreaterThanOperator();

            if (operatorName == "<")
                return new LessThanOperator();
            
            if(operatorName == "!=")
                return new NotEqualToOperator();    
            
            return new EqualsOperator();
        }
        public List<string> GetActionNames()
        {
            // The factory is looked up from the control on each call; without one, no actions are
            // offered and CreateAction returns null.
            ActionInfoFactory factory = ActionInfoFactory.GetFactory(_triggerControl);
            if (factory != null)
                return factory.GetActionNames();
            else
                return new List<String>();
        }

        public EmptyAction CreateAction(string actionName)
        {
            ActionInfoFactory factory = ActionInfoFactory.GetFactory(_triggerControl);
            if (factory != null)
                return factory.CreateAction(actionName, _triggerControl);
            else
                return null;
        }

        internal DataTable CreateTable()
        {
            var dataTable = CreateTableStructure();

            foreach (Trigger trigger in _triggers)
            {
                DataRow row = dataTable.NewRow();
                // A clone is stored rather than the trigger's own action; triggers without an
                // action or ActionInfo leave the Tag cell empty.
                if (trigger.Action != null && trigger.Action.ActionInfo != null)
                {
                    row["Tag"] = trigger.Action.Clone();
                }
                row["colSignal"] = trigger.ServerTagName;
                row["Operator"] = trigger.Operator.Name;
                // TriggerValue must be non-null; it is stored as text, since only the Tag column
                // is typed.
                row["Value"] = trigger.Operator.TriggerValue.ToString();
                dataTable.Rows.Add(row);
            }


            return dataTable;
        }

        private static DataTable CreateTableStructure()
        {
            // Only the Tag column carries a type (EmptyAction); the other three hold strings.
            var dataTable = new DataTable
                                {
                                    Columns =
                                        {
                                            new DataColumn("colSignal"),
                                            new DataColumn("Operator"),
                                            new DataColumn("Value"),
                                            new DataColumn("Tag", typeof (EmptyAction))
                                        }
                                };
            return dataTable;
        }

        internal IDataSource GetSelectedDataSource()
        {
            if (_selectedDataSource != null)
            {
                return _selectedDataSource;
            }

            // Falls back to the list's own data source when none was chosen in the dialog.
            return _triggers.DataSource;
        }
    }
}
