// Stand-in for part of the VideoOS.Platform SDK: the client's dialog for picking an item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    /// <summary>
    /// Lists the items of one kind. OK closes with DialogResult.OK and the chosen item, Cancel with
    /// DialogResult.Cancel and no item.
    /// </summary>
    public class ItemPickerForm : Form
    {
        private readonly ListBox listItems = new ListBox();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public ItemPickerForm()
        {
            this.Text = "Select Item";
            this.ClientSize = new System.Drawing.Size(300, 260);
            this.listItems.Name = "listItems";
            this.listItems.DisplayMember = "Name";
            this.listItems.SetBounds(10, 10, 280, 200);
            this.listItems.DoubleClick += new EventHandler(listItems_DoubleClick);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Text = "OK";
            this.buttonOK.SetBounds(130, 220, 75, 28);
            this.buttonOK.Click += new EventHandler(buttonOK_Click);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.SetBounds(215, 220, 75, 28);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { this.listItems, this.buttonOK, this.buttonCancel });
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
        }

        /// <summary>
        /// The kind of item listed.
        /// </summary>
        public Guid KindFilter { get; set; }

        /// <summary>
        /// When true, a double-click on an item accepts it.
        /// </summary>
        public bool AutoAccept { get; set; }

        /// <summary>
        /// The item chosen with OK, else null.
        /// </summary>
        public Item SelectedItem { get; private set; }

        /// <summary>
        /// Lists those of the items that are of the KindFilter kind, the first one selected.
        /// </summary>
        public void Init(List<Item> items)
        {
            this.listItems.Items.AddRange(items.Where(i => i.FQID.Kind == KindFilter).ToArray<object>());
            if (this.listItems.Items.Count > 0)
            {
                this.listItems.SelectedIndex = 0;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.SelectedItem = this.listItems.SelectedItem as Item;
            if (this.SelectedItem != null)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void listItems_DoubleClick(object sender, EventArgs e)
        {
            if (AutoAccept)
            {
                buttonOK_Click(sender, e);
            }
        }
    }
}
