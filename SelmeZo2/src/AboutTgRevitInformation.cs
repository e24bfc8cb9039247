/*
 * Shows the information dialog centred over the Revit main window. If the dialog reports a change,
 * it writes a DWORD mode flag into an existing registry value under the local machine hive.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using ValdeFen;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace SelmeZo
{
	/// <summary>
	/// 关于TgRevit
	/// </summary>
	[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(RegenerationOption.Manual)]
	public class AboutTgRevitInformation:IExternalCommand
	{
		public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
		{
			TgInformationDlg mTgInformationDlg = new TgInformationDlg();
			mTgInformationDlg.StartPosition = FormStartPosition.CenterScreen;
			mTgInformationDlg.ShowDialog(new ValdeFen.TgRevitWindowHandle(Process.GetCurrentProcess().MainWindowHandle));
			if (mTgInformationDlg.bSet)
			{
				// The mode is 0 when the dialog's bStartExe flag is set and 1 otherwise.
				uint pMode = 0;
				if (!mTgInformationDlg.bStartExe)
				{
					pMode = 1;
				}
				string sVer = "1.0";
				string strPath = @"SOFTWARE\Tangent\TRArch\" + sVer + @"\License";
				SetRegeditData(Registry.LocalMachine, "pMode", strPath, pMode);
			}
			return Result.Succeeded;
		}


		private void SetRegeditData(RegistryKey Reg, string sValue, string sPath, UInt32 sSet)
		{
			try
			{
				// A missing key returns with nothing written. Any exception, such as lacking write
				// rights to the hive, is swallowed, so the command still reports success.
				RegistryKey Key = Reg.OpenSubKey(sPath, true);
				if (null == Key)
				{
					return;
				}
				try
				{
					object userInfo = Key.GetValue(sValue);
					// Only a value that already exists is overwritten; none is ever created here.
					if (null != userInfo)
					{
						Key.SetValue(sValue, sSet, RegistryValueKind.DWord);
						Key.Close();
					}
				}
				catch
				{
				}
			}
			catch
			{ }
		}
	}
}
