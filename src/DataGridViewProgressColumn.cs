/*
 * Image column subclass that adds nothing to the base image column.
 */
using System.Windows.Forms;

namespace Calnelia.CommonMethod
{
    public class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        public DataGridViewProgressColumn()
            : base()
        { }
    }
}
