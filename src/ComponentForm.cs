/*
 * Shows a caller-supplied TreeView as a checkbox list in a fixed-size dialog with OK and Cancel
 * buttons. Checking or unchecking a node copies that state to its direct children. Setting a
 * child's Checked raises AfterCheck again, so the change cascades through the whole subtree. The
 * resize handler sets the layout, and the Tree property wraps the tree as it stands when read, so
 * it reflects the user's choices after the dialog closes.
 */
using System;

using System.Windows.Forms;

namespace JALTAVIK {
   class ComponentForm: Form {
      private const int BORDER_WIDTH = 3;
      private const int SMALL_BUTTON_HEIGHT = 25;

      private System.Windows.Forms.TreeView tree;

      private Button ok;
      private Button cancel;

      public ComponentForm(TreeView componentTree) {
         tree = componentTree;
         tree.CheckBoxes = true;
         this.Controls.Add(tree);

         ok = new Button();
         ok.Text = "OK";
         this.Controls.Add(ok);
         cancel = new Button();
         cancel.Text = "Cancel";
         this.Controls.Add(cancel);
         this.AcceptButton = ok;
         ok.DialogResult = DialogResult.OK;
         this.CancelButton = cancel;
         cancel.DialogResult = DialogResult.Cancel;

         this.FormBorderStyle = FormBorderStyle.FixedDialog;
         this.ShowInTaskbar = false;
         this.MinimizeBox = false;
         this.MaximizeBox = false;
         this.StartPosition = FormStartPosition.CenterScreen;

         this.Resize += new EventHandler(ComponentForm_Resize);
         tree.AfterCheck += new TreeViewEventHandler(tree_AfterCheck);

         // Applies the layout once for the initial client size, before any resize event has
         // occurred.
         ComponentForm_Resize(this, new System.EventArgs());
      }

      private void tree_AfterCheck(object sender, TreeViewEventArgs e) {
          Console.WriteLine("calling afterCheck method "+DateTime.Now);
          TreeNode branchNode = e.Node;
          for(int i=0; i<branchNode.Nodes.Count; i++) {
              branchNode.Nodes[i].Checked = branchNode.Checked;
          }
      }

      private void ComponentForm_Resize(object sender, EventArgs e) {
         // Buttons sit side by side along the bottom edge, and the tree fills the space above
         // them, with a 3-pixel margin throughout.
         cancel.Height = ok.Height = SMALL_BUTTON_HEIGHT;

         ok.Left = BORDER_WIDTH;
         ok.Top = ClientSize.Height - ok.Height - BORDER_WIDTH;
         // Example with a client width of 300: OK spans x 3 to 149 (width 146), and Cancel starts
         // at 152 with width 145, leaving 3 pixels at the right edge.
         ok.Width = ClientSize.Width/2 - ok.Left - 1;

         cancel.Top = ok.Top;
         cancel.Left = ok.Left + ok.Width + BORDER_WIDTH;
         cancel.Width = ClientSize.Width - cancel.Left - BORDER_WIDTH;

         tree.Left = BORDER_WIDTH;
         tree.Top = BORDER_WIDTH;
         tree.Width = ClientSize.Width - tree.Left - BORDER_WIDTH;
         tree.Height = ok.Top - tree.Top - BORDER_WIDTH;
      }

      public Tree Tree {
         get { return new Tree(tree); }
      }
   }
}
