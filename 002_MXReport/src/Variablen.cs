/*
 * Moves string entries between two multi-select lists. setVar fills the left list, and the four
 * arrow buttons move the selected or all entries across in either direction. getSelectedVar then
 * copies the right list into a caller's list. DocVar bundles an id, a name, a Word paragraph
 * alignment and a column number.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NetOffice.WordApi.Enums;
using NetOffice.WordApi;

namespace MXReport
{
    public partial class Variablen : Form
    {
        public Variablen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends to the left list without checking for duplicates.
        /// </summary>
        public void setVar(String Var)
        {
            listBox1.Items.Add(Var);
        }

        /// <summary>
        /// Appends the right list's entries in display order and does not clear the caller's list
        /// first.
        /// </summary>
        public void getSelectedVar(List<String> list)
        {

            foreach (String var in listBox2.Items)
            {
                list.Add(var);
            }
        }

        private void addToList(object sender, EventArgs e)
        {
            // Entries are copied before any removal, while the selection still describes them.
            foreach (String var in listBox1.SelectedItems)
            {
                listBox2.Items.Add(var);
            }
            // Removing from the highest selected index downward keeps lower indices valid. With
            // indices 1 and 3 selected, 3 goes first, then 1; removing 1 first would shift the old
            // item 3 to index 2.
            for (int index = listBox1.SelectedIndices.Count - 1; index >= 0; index--)
            {
                listBox1.Items.RemoveAt(listBox1.SelectedIndices[index]);
            }
        }

        private void removeFromList(object sender, EventArgs e)
        {
            foreach (String var in listBox2.SelectedItems)
            {
                listBox1.Items.Add(var);
            }
            for (int index = listBox2.SelectedIndices.Count - 1; index >= 0; index--)
            {
                listBox2.Items.RemoveAt(listBox2.SelectedIndices[index]);
            }
        }

        /// <summary>
        /// Moved entries are appended after those already in the target list, in their original
        /// order.
        /// </summary>
        private void addAllToList(object sender, EventArgs e)
        {
            foreach (String var in listBox1.Items)
            {
                listBox2.Items.Add(var);
            }
            listBox1.Items.Clear();
        }

        private void removeAllFromList(object sender, EventArgs e)
        {
            foreach (String var in listBox2.Items)
            {
                listBox1.Items.Add(var);
            }
            listBox2.Items.Clear();
        }

        private void windowClose(object sender, EventArgs e)
        {
            this.Close();
        }
    }
    public struct DocVar
    {
        public string id;
        public string name;
        public WdParagraphAlignment type;
        public int column;
    }
}
