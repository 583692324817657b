// Stand-in for ListViewEmbeddedControls.ListViewEx, outside code that no package serves: a ListView
// that shows controls over its cells. Only what the program's forms call is here.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ListViewEmbeddedControls
{
    public class ListViewEx : ListView
    {
        private class EmbeddedControl
        {
            public Control Control;
            public int Column;
            public ListViewItem Item;
        }

        private readonly List<EmbeddedControl> embeddedControls = new List<EmbeddedControl>();

        // Scrolling, resizing or reordering columns and removing items raise no common event, so
        // the controls are put in place on a short timer.
        private readonly Timer placing = new Timer { Interval = 100 };

        public ListViewEx()
        {
            placing.Tick += (sender, e) => PlaceEmbeddedControls();
            placing.Start();
        }

        /// <summary>
        /// Shows the control over the cell of column col in item row; a control added again moves.
        /// </summary>
        public void AddEmbeddedControl(Control c, int col, int row)
        {
            embeddedControls.RemoveAll(e => e.Control == c);
            embeddedControls.Add(new EmbeddedControl { Control = c, Column = col, Item = Items[row] });
            if (c.Parent != this)
                Controls.Add(c);
            PlaceEmbeddedControls();
        }

        public void RemoveEmbeddedControl(Control c)
        {
            embeddedControls.RemoveAll(e => e.Control == c);
            Controls.Remove(c);
        }

        /// <summary>
        /// Drops the controls of removed items and puts the others over their cells; the controls of
        /// rows scrolled above the top go out of sight.
        /// </summary>
        private void PlaceEmbeddedControls()
        {
            foreach (var e in embeddedControls.Where(e => e.Item.ListView != this).ToList())
                RemoveEmbeddedControl(e.Control);
            foreach (var e in embeddedControls)
            {
                Rectangle row = e.Item.Bounds;
                int left = row.Left + Columns.Cast<ColumnHeader>().Where(h => h.DisplayIndex < Columns[e.Column].DisplayIndex).Sum(h => h.Width);
                var cell = new Rectangle(left, row.Top, Columns[e.Column].Width, row.Height);
                if (TopItem != null && e.Item.Index < TopItem.Index)
                    cell.Y = -cell.Height;
                if (e.Control.Bounds != cell)
                    e.Control.Bounds = cell;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                placing.Dispose();
            base.Dispose(disposing);
        }
    }
}
