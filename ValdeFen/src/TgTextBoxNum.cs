/*
 * Numeric text box that snapshots its text on focus and, when focus leaves, keeps only digits, '-'
 * and '.'. It then rewrites the text as an integer or a fixed-decimal number, and restores the
 * snapshot when the result is empty, does not parse or is too large for an int. bFocus pairs the
 * two steps: OnGotFocus clears it after snapshotting, and OnLeave validates only while it is
 * cleared and then sets it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValdeFen
{
    public class TgTextBoxNum : TgTextBox
    {

		private System.ComponentModel.IContainer components;
		private string sText;//資料檢查用
		private bool bFocus;//資料檢查旗標
		private int iDecNum;//小數點位數

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private  void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		//資料檢查旗標屬性
		public bool bFlag
		{
			get{return bFocus;}
			set{bFocus = value;}
		}

		//小數點位數屬性
		public int iDecimalNum
		{
			get{return iDecNum;}
			set{iDecNum = value;}
		}

		public TgTextBoxNum()
		{
			InitializeComponent();
			bFocus = true;
			sText = "";
			iDecNum = 0;//無法輸入小數點/無法顯示小數點/傳值為整數
		}

		public TgTextBoxNum(int iDecimalNumber)
		{
			InitializeComponent();
			bFocus = true;
			sText = "";
			iDecNum = iDecimalNumber;
		}

		protected override  void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Escape and Return both run the same validate-and-commit path as leaving. The real
			// Leave that follows skips validation because bFocus is already set again.
			if(e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return )
			{
				OnLeave(EventArgs.Empty);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Only the first focus after a commit takes a snapshot, so refocusing before leaving
			// keeps the earlier value for restoring.
			if( bFocus )
			{
				sText = Text;
				bFocus = false;
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			//文字更新設定(正確數值設定/原始數值恢復)
			if( !bFocus )
			{
				bFocus = true;
				string temp = Text;	
				string total = temp;

				//去除非可顯示字元
				for(int i=0;i<total.Length;i++)
				{
					for(int j=0;j<temp.Length;j++)
					{
						if(   temp[j] != '-' && temp[j] != '0' && temp[j] != '1' && temp[j] != '2' && temp[j] != '3' && temp[j] != '4' && temp[j] != '5' && temp[j] != '6' 
							&& temp[j] != '7' && temp[j] != '8' && temp[j] != '9' && temp[j] != '.' )
						{
							temp = temp.Remove(j,1);
							break;
						}
					}//for(j..
				}//for(i..

				//數值測試與數值更新
				double dTemp;
				if( temp.Length == 0 )
					Text = sText;//設定為原始數值
				else if( double.TryParse(temp, out dTemp) )
				{
					if( iDecNum == 0 )
					{
						try
						{
							// Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4.
							int iCode = Convert.ToInt32( dTemp );
							Text = iCode.ToString();
						}
						catch( OverflowException )
						{
							Text = sText;//設定為原始數值
						}
					}
					else
					{
						// With iDecNum 2, 3.14159 becomes "3.14" and 5 becomes "5.00".
						string strFormat = "f" + iDecNum.ToString();
						Text = dTemp.ToString(strFormat);
					}
				}
				else
				{
					// Stripping can leave text that does not parse, such as "1.2.3" or "1-2", and
					// that also restores the snapshot.
					Text = sText;
				}
			}//if...

			base.OnLeave(e);
			if( this.Parent != null)	
			{
				// Reading Handle makes the parent create its window handle if it has none, which
				// Focus needs before it can move focus there.
				object o = this.Parent.Handle;
				this.Parent.Focus();
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

		}

    }
}
