/*
 * Lists the document's non-template floor and ceiling plan views that resolve to an element type.
 * On OK, the selected view becomes the active view. GetSetViews adds to the list box and m_setView
 * in the same order, so a list index is also the matching position in m_setView.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace ValdeFen
{
	public class TgViewDlg : TgDlg
	{
		private IList<Autodesk.Revit.DB.View> m_setView;
		public UIDocument m_UIDoc;
		public Document m_Doc;

		public TgViewDlg(UIDocument uidoc, Document doc)
		{
			m_UIDoc = uidoc;
			m_Doc = doc;
			InitializeComponent();
			m_setView = new List<Autodesk.Revit.DB.View>();
             
			GetSetViews(doc);
			// A selection is preset only when more than one plan is listed. With exactly one plan,
			// SelectedIndex stays at -1.
			if (lstbox.Items.Count > 1)
			{
				lstbox.SelectedIndex = 0;
			}

		}
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

		}
		private void GetSetViews(Document doc)
		{
			FilteredElementCollector collector = new FilteredElementCollector(doc);
			FilteredElementIterator itor = collector.OfClass(typeof(Autodesk.Revit.DB.View)).GetElementIterator();
			itor.Reset();
			while (itor.MoveNext())
			{
				Autodesk.Revit.DB.View v = itor.Current as Autodesk.Revit.DB.View;
				if (v != null && !v.IsTemplate)
				{
					ElementType type = doc.GetElement(v.GetTypeId()) as ElementType;
					if (type != null)
					{
						if ((v.ViewType == Autodesk.Revit.DB.ViewType.FloorPlan)
							|| (v.ViewType == Autodesk.Revit.DB.ViewType.CeilingPlan))
						{
							// Each entry shows the type name, a full-width colon, then the view
							// name.
							string s = type.Name + "：" + v.Name;
							this.lstbox.Items.Add(s);
							m_setView.Add(v);
						}
					}
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Autodesk.Revit.DB.View RV = null;
			int index = this.lstbox.SelectedIndex;
			// If index is -1 or past the end, the loop never breaks and RV ends as the last view.
			// For example, with one plan listed and nothing selected, that plan is still
			// activated.
			int i = 0;
			foreach (Autodesk.Revit.DB.View o in this.m_setView)
			{
				RV = o;
				if (i == index)
				{
					break;
				}
				i++;
			}
			// With no plan listed RV is null: nothing is activated and the dialog reports Cancel.
			if (RV != null)
			{
				m_UIDoc.ActiveView = RV;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lstbox = new TgListBox();
			this.btnOK = new TgButton(Properties.Resources.确定按键正常, Properties.Resources.确定按键经过, Properties.Resources.确定按键按下);
			this.btnCancel = new TgButton(Properties.Resources.取消按键正常, Properties.Resources.取消按键经过, Properties.Resources.取消按键按下);
			this.label = new TgLabel();
			this.lstbox.FormattingEnabled = true;
			this.lstbox.ItemHeight = 12;
			this.lstbox.Location = new System.Drawing.Point(12, 40);
			this.lstbox.Name = "lstbox";
			this.lstbox.Size = new System.Drawing.Size(260, 170);
			this.lstbox.TabIndex = 0;
			this.btnOK.Location = new System.Drawing.Point(166, 210);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(43, 19);
			this.btnOK.TabIndex = 1;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Location = new System.Drawing.Point(217, 210);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(43, 19);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.label.AutoSize = false;
			this.label.Location = new System.Drawing.Point(12, 14);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(205, 23);
			this.label.TabIndex = 3;
			this.label.Text = "此功能只能在下列视图中执行！";
			this.CancelButton = this.btnCancel;
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(285, 240);
			this.Controls.Add(this.lstbox);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.label);
		}
		#endregion

		private System.ComponentModel.IContainer components;
		private TgListBox lstbox;
		private TgButton btnOK;
		private TgButton btnCancel;
		private TgLabel label;

		
	}
}
