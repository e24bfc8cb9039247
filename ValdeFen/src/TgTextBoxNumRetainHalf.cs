using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace ValdeFen
{
	/// <summary>
	/// Text box that, on leaving, strips characters other than digits, '-' and '.', then rewrites
	/// the value through TgUtility.GetStrByNumRetainHalf with 1 as the second argument.
	/// </summary>
	public class TgTextBoxNumRetainHalf : TgTextBoxNum
	{
		string sText;
		bool bSubFirst;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public TgTextBoxNumRetainHalf()
		{
			// This call is required by the Windows.Forms Designer.
			bSubFirst = true;
			sText = "";
			InitializeComponent();
		}
		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);
			// Only the first focus after a leave records the text, so sText holds the value to
			// restore if the edited text cannot be parsed.
			if (bSubFirst)
			{
				sText = Text;
				bSubFirst = false;
			}

		}
		protected override void OnLeave(System.EventArgs e)
		{
			if (!bSubFirst)
			{
				bSubFirst = true;
				string sTemp = Text;
				string s = sTemp;
				// The outer loop runs once per original character and each inner pass removes at
				// most one invalid character, so all invalid characters are gone by the end. For
				// "1a2b" the passes give "12b", then "12".
				for (int i = 0; i < s.Length; i++)
				{
					for (int j = 0; j < sTemp.Length; j++)			// 去掉非法字符
					{
						if (!sTemp[j].Equals('-') && !sTemp[j].Equals('0') && !sTemp[j].Equals('1') && !sTemp[j].Equals('2') 
							&& !sTemp[j].Equals('3') && !sTemp[j].Equals('4') && !sTemp[j].Equals('4') && !sTemp[j].Equals('5')
							&& !sTemp[j].Equals('6') && !sTemp[j].Equals('7') && !sTemp[j].Equals('8') && !sTemp[j].Equals('9')
							&& !sTemp[j].Equals('.'))
						{
							sTemp = sTemp.Remove(j, 1);
							break;
						}
					}
				}
				// An input made only of invalid characters, or an empty one, becomes "0" rather
				// than being restored.
				if (sTemp.Length == 0)
				{
					Text = "0";
				} 
				else			// 可转换为数值
				{
					decimal tempValue;
					if (decimal.TryParse(sTemp, out tempValue) && decimal.Round(tempValue) >= int.MinValue && decimal.Round(tempValue) <= int.MaxValue) 
					{
						this.Text = TgUtility.GetStrByNumRetainHalf(Convert.ToDouble(tempValue), 1);
					}
					else
					{
						// Text that keeps only allowed characters can still fail to parse, as with
						// "1-2" or "1..2", and then the text from focus entry is put back.
						Text = sText;
					}
				}	
			}
			bFlag = true;
			base.OnLeave(e);
			// Moving focus to the parent releases it from this box. Reading Handle first makes
			// sure the parent's window exists before Focus is called.
			if( Parent != null )
			{
				// to free our focus for next focusable control
				IntPtr hwndTemp = Parent.Handle;	// force parent to create the window handle
				Parent.Focus();
			}

		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
