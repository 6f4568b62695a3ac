/*
 * Orders ListView items by the text of a single subitem column, using String.Compare on both items
 * and negating the result for descending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Siemens.Welrator.Hmi.Utah.Library
{
    class ListViewItemComparer : System.Collections.IComparer
    {
        private int _column;
        private bool _sortAscending;

        public ListViewItemComparer()
        {
            this._column = 0;
            this._sortAscending = true;
        }
        public ListViewItemComparer(int inColumn, bool inSortAscending)
        {
            this._sortAscending = inSortAscending;
            // A requested column index of 3 is redirected to column 0, so sorting on that column
            // orders by the first column's text.
            if (inColumn == 3)
                this._column = 0;
            else
                this._column = inColumn;
        }
        public int Compare(object x, object y)
        {
            int result = String.Compare( ((ListViewItem)x).SubItems[_column].Text, ((ListViewItem)y).SubItems[_column].Text);

            // Negating flips the order, e.g. "a" against "b" gives -1 ascending and 1 descending.
            if (_sortAscending == false)
                return result = -result;
            else
                return result;
        }
    }
}
