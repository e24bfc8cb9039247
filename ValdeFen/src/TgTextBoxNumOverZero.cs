using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace ValdeFen
{
	/// <summary>
	/// Integer text box that rejects negative values and, unless bContainZero is set, also rejects
	/// zero by restoring the text from focus entry.
	/// </summary>
	public class TgTextBoxNumOverZero : TgTextBoxNum
	{
		string sText;
		bool bSubFirst;
		// 标志是否包含0
		bool bHaveZero;		// 默认为false

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// When true, 0 is accepted. When false, which is the default, only values above zero are
		/// kept.
		/// </summary>
		public bool bContainZero
		{
			get{return bHaveZero;}
			set{bHaveZero = value;}
		}
		public TgTextBoxNumOverZero()
		{
			// This call is required by the Windows.Forms Designer.
			bSubFirst = true;
			sText = "";
			bHaveZero = false;
			InitializeComponent();
		}
		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);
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
				// Removes one invalid character per pass, bounded by the original length, so every
				// character other than a digit, '-' or '.' is stripped.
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
				if (sTemp.Length == 0)
				{
					Text = "0";
				} 
				else			// 可转换为数值
				{
					decimal tempValue;
					if (decimal.TryParse(sTemp, out tempValue) && decimal.Round(tempValue) >= int.MinValue && decimal.Round(tempValue) <= int.MaxValue) 
					{
						// Convert.ToInt32 rounds half to even, so "2.5" becomes "2" and "3.5"
						// becomes "4". A value outside the int range is rejected.
						int temp_1 = Convert.ToInt32(tempValue);
						this.Text = temp_1.ToString();
					}
					else
					{
						Text = sText;
					}
				}
				// 第II步，选择性输出
				sTemp = this.Text;

				// Text here is always "0", a parsed integer, or sText. sText is not parsed before
				// this line, so non-numeric text restored from entry is treated as 0 here.
				int temp;
				if (!int.TryParse(sTemp, out temp)) temp = 0;
				// 选择是否包含0，确定是否保持原始状态
				if (bHaveZero)
				{
					// A rejected value is replaced by the text from focus entry, not by a clamped
					// value.
					if(temp < 0)
					{
						this.Text = sText;
					}
				}
				else
				{
					if(temp <= 0)
					{
						this.Text = sText;
					}
				}
			}
			bFlag = true;
			base.OnLeave(e);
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
