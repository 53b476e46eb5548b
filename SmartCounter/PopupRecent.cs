/*
 * Lets the user pick one stream from a saved list of recent streams, or remove one from that list.
 * The list is kept in the registry value "streams" as a single semicolon-joined string. The Load
 * handler splits it into numbered rows. Choose shows the form modally and returns the Stream text
 * of the chosen row. Delete writes the remaining rows back to the same registry value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WelsaTro.TGMTutils;

namespace SmartCounter
{
    public partial class PopupRecent : Form
    {
        private static PopupRecent m_instance;
        private string selected = "";
        public PopupRecent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the form on the first call and returns that same instance afterwards, so one
        /// dialog object serves every Choose call.
        /// </summary>
        public static PopupRecent GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new PopupRecent();   
            }
            return m_instance   ;
        }

        private void PopupRecent_Load(object sender, EventArgs e)
        {
            listView1.Items.Clear();
            // Empty pieces from leading, trailing or doubled semicolons are skipped, and only kept
            // rows advance the ID, so "a;;b;" gives rows 1 and 2.
            string[] titles = WelsaTro.TGMTregistry.GetInstance().ReadString("streams", "").Split(';');
            int id = 0;
            foreach (string title in titles)
            {
                if(title != "")
                    listView1.Items.Add(new ListViewItem((++id).ToString()) { SubItems = { title } });
            }
            listView1.SelectedIndices.Clear();
        }

        public string Choose()
        {
            // Cleared before showing, so a result from an earlier pick can never leak into this
            // one.
            selected = "";
            if ((this.ShowDialog()) != DialogResult.OK)
            {
                return "";
            }
            else
                return selected;
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.OK, so even after this early return the
            // dialog closes as OK and Choose returns the empty string.
            if (listView1.SelectedIndices.Count == 0) return;
            int indx = listView1.SelectedIndices[0];
            selected = listView1.Items[indx].SubItems[1].Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Delete has no DialogResult, so the dialog stays open for the next pick or delete.
        /// </summary>
        private void btn_delete_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedIndices.Count == 0) return;
            int indx = listView1.SelectedIndices[0];
            listView1.Items.RemoveAt(indx);
            // The saved string is rebuilt from the Stream column of the rows that are left; the ID
            // column is not renumbered until the next load.
            List<string> lst = new List<string>();
            for(int i = 0; i < listView1.Items.Count;i++)
            {
                lst.Add(listView1.Items[i].SubItems[1].Text);
            }
            string v = string.Join(";", lst);
            WelsaTro.TGMTregistry.GetInstance().SaveValue("streams", v);
        }

        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listView1.SelectedIndices.Count == 0) return;
            int indx = listView1.SelectedIndices[0];
            selected = listView1.Items[indx].SubItems[1].Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
