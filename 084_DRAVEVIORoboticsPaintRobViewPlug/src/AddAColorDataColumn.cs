/*
 * A DataColumn that carries one extra object in Tag; the table factory stores there the
 * cavity-and-map pair or the mapping file that the column is saved back to.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System.Data;

    public class AddAColorDataColumn : DataColumn
    {
        private object m_tag;

        public AddAColorDataColumn(string columnName, System.Type type) : base(columnName, type)
        {
        }

        public AddAColorDataColumn()
        {
        }
        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }
 
    }
}
