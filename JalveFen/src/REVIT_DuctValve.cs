/*
 * Moves duct accessories and terminals in both directions between Revit and an XML description. On
 * export, GetXml finds the level from the element's Z and, for terminals, writes a
 * TCH_DBHEQUIPMENT node. That node holds the type, normal, level-relative center, direction,
 * connector size, bounding-box thickness and a reciprocal scale. On import, Draw picks
 * DrawAirValve or DrawAirPort from the EquipType text, and both read m_xml, m_doc and m_level.
 * They then join the new instance to ducts in m_lstOther that already carry a m_createdEntityId,
 * matching connectors within 0.001 of a target point.
 */
using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using System.Xml;

namespace JalveFen
{
	class REVIT_DuctValve : REVIT_Entity
	{
		public REVIT_DuctValve(UIApplication app, Level level, System.Xml.XmlNode node)
			: base( app, level, node )
		{
		}

        public REVIT_DuctValve()
        {
        }

		public override TgType GetEntityType()
		{
			return TgType.eDuctValve;
		}

		public static bool IsDuctValve( FamilyInstance famInst )
		{
			// The category id is cast straight to BuiltInCategory. Accessories and terminals both
			// qualify, which matches the union of IsAirValve and IsAirPort.
			BuiltInCategory cate = (BuiltInCategory)famInst.Category.Id.IntegerValue;
			if ( cate == BuiltInCategory.OST_DuctAccessory || cate == BuiltInCategory.OST_DuctTerminal )
			{
				return true;
			}
			return false;
		}

		public override void Draw()
		{
			// Dispatch is by substring of EquipType. The valve marker is tested first, so text
			// containing both markers draws a valve, and text containing neither draws nothing.
			String equipType = Utility.GetValueFromXml(m_xml, "EquipType");
			if (equipType.IndexOf("风阀") != -1)
			{
				DrawAirValve();
			}
			else if (equipType.IndexOf("风口") != -1)
			{
				DrawAirPort();
			}
		}

		public override void GetXml( Element ent, ref LevelEnityXmlData xmlData )
		{
			// Only a family instance has the location point and connectors read below, so other
			// elements produce no XML.
			FamilyInstance famInst = ent as FamilyInstance;
			if (null == famInst)
			{
				return;
			}
			// The level is chosen from the insertion Z so that GetAirPortXml can write the point
			// relative to that level's elevation.
			LocationPoint pt = famInst.Location as LocationPoint;
			XYZ ptLoc = pt.Point;
			Level pLevel = Utility.GetLevel( m_doc, ptLoc.Z);
			// A null node means there is nowhere to write, so the element is skipped.
			XmlNode xmlEntity = ExportXml.GetEnitySpecialXml(ref xmlData, pLevel, ent );
			if (xmlEntity == null)
			{
				return;
			}
			// Terminals are tested before accessories. Accessories are routed to GetAirValveXml,
			// which receives no rotation.
			if (IsAirPort(famInst))
			{
				GetAirPortXml(famInst, pLevel, ptLoc, pt.Rotation, xmlEntity);
			}
			else if (IsAirValve(famInst))
			{
				GetAirValveXml(famInst, pLevel, ptLoc,  xmlEntity);
			}
		}

		private void GetAirPortXml(FamilyInstance famInst, Level level, XYZ ptLoc, double dAngle, XmlNode xmlEntity)
		{
			BoundingBoxXYZ boundingBoxXYZ = Utility.GetElementBox(m_doc,famInst);
			if (boundingBoxXYZ == null)
			{
				return;
			}

			// Thickness is the full height of the bounding box in internal units; it is converted
			// only when written.
			double dThick = Math.Abs(boundingBoxXYZ.Max.Z - boundingBoxXYZ.Min.Z);
			// 添加风口的 TCH_DBHEQUIPMENT 节点
			XmlNode nodeValve = m_xmlDoc.CreateElement("TCH_DBHEQUIPMENT");
			Utility.SetAttribute(m_xmlDoc, nodeValve, "name", "风口");
			xmlEntity.AppendChild(nodeValve);

			// 添加 EquipType 节点
			XmlNode nodeEquipType = m_xmlDoc.CreateElement("EquipType");
			Utility.SetAttribute(m_xmlDoc, nodeEquipType, "name", "设备类型");
			nodeEquipType.InnerText = "风口";
			nodeValve.AppendChild(nodeEquipType);

			// 添加 EquipName 节点
			XmlNode nodeEquipName = m_xmlDoc.CreateElement("EquipName");
			Utility.SetAttribute(m_xmlDoc, nodeEquipName, "name", "设备名称");
			Utility.SetAttribute(m_xmlDoc, nodeEquipName, "comment", "对应图库中的风口名称");
			nodeEquipName.InnerText = "方形散流器";
			nodeValve.AppendChild(nodeEquipName);

			// 添加 NormalDir 节点
			XmlNode nodeNormalDir = m_xmlDoc.CreateElement("NormalDir");
			Utility.SetAttribute(m_xmlDoc, nodeNormalDir, "name", "法向量");
			// The normal is written as the up axis whatever the element's orientation.
			nodeNormalDir.InnerText = Utility.XYZtoString(XYZ.BasisZ);
			nodeValve.AppendChild(nodeNormalDir);

			// 添加 CenterPoint 节点
			XmlNode nodeCenterPoint = m_xmlDoc.CreateElement("CenterPoint");
			Utility.SetAttribute(m_xmlDoc, nodeCenterPoint, "name", "布置点");

			XYZ pt = ptLoc;
			// Z is made level-relative before unit conversion; for example, Z 12.0 on a level at
			// elevation 10.0 is written as 2.0 converted.
			pt = new XYZ(pt.X, pt.Y, ptLoc.Z - level.Elevation);
			pt = Unit.CovertFromAPI(m_doc, pt);
			nodeCenterPoint.InnerText = Utility.XYZtoString(pt);
			nodeValve.AppendChild(nodeCenterPoint);

			// 添加 MainDir 节点
			XYZ ptMainDir = Utility.RotateBy(XYZ.BasisX, XYZ.BasisZ, dAngle);
			XmlNode nodeMainDir = m_xmlDoc.CreateElement("MainDir");
			Utility.SetAttribute(m_xmlDoc, nodeMainDir, "name", "布置角度");
			nodeMainDir.InnerText = Utility.XYZtoString(ptMainDir);
			nodeValve.AppendChild(nodeMainDir);

            double dLength = 0;
            double dWidth = 0;

            // 添加 Length 节点
            ConnectorSetIterator csi =  famInst.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            csi.MoveNext();
            Connector connect = csi.Current as Connector;
            if (connect.Shape == ConnectorProfileType.Round)
            {
                dLength = connect.Radius * 2.0;
                dWidth = connect.Radius * 2.0;
            }
            else
            {
                dLength = connect.Height;
                dWidth = connect.Width;
            }
			
			XmlNode nodeLength = m_xmlDoc.CreateElement("Length");
			Utility.SetAttribute(m_xmlDoc, nodeLength, "name","风口长度");
            // The converted length and width written here are the same values used for Scale
            // below.
            dLength = Unit.CovertFromAPI(m_doc, dLength);
            nodeLength.InnerText = dLength.ToString();
			nodeValve.AppendChild(nodeLength);

			// 添加 Width 节点
			XmlNode nodeWidth = m_xmlDoc.CreateElement("Width");
			Utility.SetAttribute(m_xmlDoc, nodeWidth, "name", "风口宽度");
            dWidth = Unit.CovertFromAPI(m_doc, dWidth);
            nodeWidth.InnerText = dWidth.ToString();
			nodeValve.AppendChild(nodeWidth);

			// 添加 Thick 节点
			XmlNode nodeThick = m_xmlDoc.CreateElement("Thick");
			Utility.SetAttribute(m_xmlDoc, nodeThick, "name", "风口高度");
			dThick = Unit.CovertFromAPI(m_doc, dThick);
			nodeThick.InnerText = dThick.ToString();
			nodeValve.AppendChild(nodeThick);

			XmlNode nodeScale = m_xmlDoc.CreateElement("Scale");
			Utility.SetAttribute(m_xmlDoc, nodeScale, "name", "图块比例");
			// Each scale component is the reciprocal of a converted size; for example, 400 x 300 x
			// 50 gives (1/400, 1/300, 1/50).
			XYZ ptScale = new XYZ(1 / dLength, 1 / dWidth, 1 / dThick);
			nodeScale.InnerText = Utility.XYZtoString(ptScale);
			nodeValve.AppendChild(nodeScale);
		}

		private void GetAirValveXml(FamilyInstance famInst, Level level,XYZ ptLoc, XmlNode xmlEntity)
		{
			
		}

        private bool IsAirPort(FamilyInstance famInst)
        {
            BuiltInCategory cate = (BuiltInCategory)famInst.Category.Id.IntegerValue;
            if (cate == BuiltInCategory.OST_DuctTerminal)
            {
                return true;
            }
            return false;
        }
		private bool IsAirValve( FamilyInstance famInst )
		{
			BuiltInCategory cate = (BuiltInCategory)famInst.Category.Id.IntegerValue;
			if ( cate == BuiltInCategory.OST_DuctAccessory)
			{
				return true;
			}
			return false;
		}
		private void DrawAirValve()
		{
			// One transaction covers both placement and LinkDuct. Any exception rolls it back if
			// it was started and is not rethrown.
			Transaction trans = new Transaction(m_doc, "Create " + "DuctValve");
			try
			{
				// The valve type is looked up by a fixed type name in the valve family file, and
				// nothing is drawn if it is missing.
				FamilySymbol famSymbol = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_VALVE_RFA_PATH, "标准");
				if (famSymbol == null)
				{
					return;
				}

				// 获取位置
				String strCenterPoint = Utility.GetValueFromXml(m_xml, "CenterPoint");
				XYZ ptCenter = Utility.GetptFormXml(strCenterPoint, m_doc);
                // The XML point is passed through UpdatePointElevation with the target level,
                // matching the level-relative Z written on export.
                ptCenter = Utility.UpdatePointElevation(ptCenter, m_level);

				// 获取风阀法兰面方向向量
				string mainDir = Utility.GetValueFromXml(m_xml, "MainDir");
				XYZ faceNorm = Utility.GetptFormXml(mainDir, m_doc);
				// MainDir is read as a point and normalized so it can serve as the placement
				// direction.
				faceNorm = faceNorm.Normalize();

				trans.Start();			
				// LinkDuct runs before Commit, so the duct trims and connections succeed or roll
				// back together with the new valve.
				FamilyInstance ductValve = m_doc.Create.NewFamilyInstance( ptCenter, famSymbol, faceNorm, null, StructuralType.NonStructural);

				LinkDuct(ductValve);

				trans.Commit();
			}
			catch (System.Exception ex)
			{
				if (trans.GetStatus() == TransactionStatus.Started)
				{
					trans.RollBack();
				}
			}
		}
		private void DrawAirPort()
		{
			Transaction trans = new Transaction(m_doc, "Create air port");
			try
			{
				// 获取 length
				String length = Utility.GetValueFromXml(m_xml, "Length");
				double dLength = Convert.ToDouble(length);
				// 获取 width
				String width = Utility.GetValueFromXml(m_xml, "Width");
				double dWidth = Convert.ToDouble(width);

				// The type name uses the sizes in XML units, rounded by F0 before conversion; for
				// example, 400 and 250.6 give "400x251".
				string familyName = string.Format( "{0:F0}", dLength ) + "x" + string.Format( "{0:F0}", dWidth );
				dLength = Unit.CovertToAPI(dLength, m_doc);
				dWidth = Unit.CovertToAPI(dWidth, m_doc);

				// 获取高度
				String strThick = Utility.GetValueFromXml(m_xml, "Thick");
				double dThick = Convert.ToDouble( strThick );
                dThick = Unit.CovertToAPI(dThick, m_doc);

				// An existing type with the size name is reused. Otherwise the default type is
				// duplicated under that name and resized in its own transaction, which is
				// committed before placement starts a second one.
				FamilySymbol famSymbol = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_AIR_PORT_RFA_PATH, familyName);
				if (famSymbol == null)
				{
					famSymbol = Utility.FindFamilySymbol(m_app, m_doc, Utility.RECT_DUCT_AIR_PORT_RFA_PATH, "");
					if (famSymbol == null)
					{
						return;
					}

					//复合新的风口并修改
					trans.Start();
					FamilySymbol famNew = famSymbol.Duplicate( familyName ) as FamilySymbol;
					// The temporaries start at the new sizes, so if GetPara leaves them unchanged
					// the diffuser shift computed below is zero.
					double  dTempLength = dLength;
					double  dTempWidth = dWidth;
					Utility.GetPara(famNew, "风管宽度", ref dTempLength);
					Utility.GetPara(famNew, "风管高度", ref dTempWidth);

					Utility.SetPara(famNew, "风管宽度", dLength);
					Utility.SetPara(famNew, "风管高度", dWidth);
					double dTempLength1 = 0;
					double dTempWidth1 = 0;

					Utility.GetPara(famNew, "散流器宽度", ref dTempWidth1);
					Utility.GetPara(famNew, "散流器长度", ref dTempLength1);
					// Each diffuser size moves by the same amount as its duct size; for example, a
					// duct size of 200 with a diffuser of 300 becomes 500 when the new size is
					// 400.
					Utility.SetPara(famNew, "散流器宽度", dTempWidth1 + dLength - dTempLength);
					Utility.SetPara(famNew, "散流器长度", dTempLength1 + dWidth - dTempWidth);
					Utility.SetPara(famNew, "类型注释", familyName);
					Utility.SetPara(famNew, "散流器高度", dThick);


					famSymbol = famNew;
					trans.Commit();
				}

				// 获取位置
				String strCenterPoint = Utility.GetValueFromXml(m_xml, "CenterPoint");
				XYZ ptCenter = Utility.GetptFormXml(strCenterPoint, m_doc);
				ptCenter = Utility.UpdatePointElevation(ptCenter, m_level);
				// The insertion point is raised by half the thickness above the level-adjusted
				// center.
				ptCenter = new XYZ(ptCenter.X, ptCenter.Y, ptCenter.Z + dThick * 0.5);

				// 获取法兰面方向向量
				string mainDir = Utility.GetValueFromXml(m_xml, "MainDir");
				XYZ faceNorm = Utility.GetptFormXml(mainDir, m_doc);
				faceNorm = faceNorm.Normalize();

				trans.Start();
				FamilyInstance airPort = m_doc.Create.NewFamilyInstance(ptCenter, famSymbol, faceNorm, null, StructuralType.NonStructural);
				// After placement, the point is raised by another half thickness, and that point
				// is where a duct connector is searched for.
				ptCenter = new XYZ(ptCenter.X, ptCenter.Y, ptCenter.Z + dThick * 0.5);

				// 连接风口和风管
				Connector connect = GetLinkedDuctConnector(ptCenter);
				if (connect != null)
				{
					ConnectorSet connectSet = airPort.MEPModel.ConnectorManager.Connectors;
					ConnectorSetIterator csi = connectSet.ForwardIterator();
					csi.MoveNext();
					connect.ConnectTo(csi.Current as Connector);
				}

				trans.Commit();
			}
			catch (System.Exception ex)
			{
				if (trans.GetStatus() == TransactionStatus.Started)
				{
					trans.RollBack();
				}
			}
		}

		/// <summary>
		/// Returns the first created duct in m_lstOther, in list order, that has a connector within
		/// 0.001 internal units of pt. Entries without a created element are skipped, and every
		/// entry is cast to REVIT_Duct.
		/// </summary>
		private REVIT_Duct GetLinkedDuct(XYZ pt)
		{
			if (m_lstOther == null)
			{
				return null;
			}

			foreach (REVIT_Duct duct in m_lstOther)
			{
				if ( duct.m_createdEntityId == null )
				{
					continue;
				}
				Duct reviDuct = m_doc.GetElement(duct.m_createdEntityId) as Duct;
				ConnectorSet cs =reviDuct.ConnectorManager.Connectors;
				foreach ( Connector c in cs)
				{
					if ( c.Origin.DistanceTo( pt ) < 0.001 )
					{
						return duct;
					}
				}
			}
			

			return null;
		}
		/// <summary>
		/// Performs the same search as GetLinkedDuct but returns the matching connector instead of
		/// its duct.
		/// </summary>
		private Connector GetLinkedDuctConnector(XYZ pt)
		{
			if (m_lstOther == null)
			{
				return null;
			}

			foreach (REVIT_Duct duct in m_lstOther)
			{
				if ( duct.m_createdEntityId == null )
				{
					continue;
				}
				Duct reviDuct = m_doc.GetElement(duct.m_createdEntityId) as Duct;
				ConnectorSet cs =reviDuct.ConnectorManager.Connectors;
				foreach ( Connector c in cs)
				{
					if ( c.Origin.DistanceTo( pt ) < 0.001 )
					{
						return c;
					}
				}
			}

			return null;
		}
		/// <summary>
		/// Requires a created duct at each end of the valve and sizes the valve from the first one.
		/// It then trims each parallel duct's touching end back to the valve's connector span and
		/// joins the connectors that coincide.
		/// </summary>
		private void LinkDuct(FamilyInstance ductValve)
		{
			// 获取位置
			String strCenterPoint = Utility.GetValueFromXml(m_xml, "CenterPoint");
			XYZ ptCenter = Utility.GetptFormXml(strCenterPoint, m_doc);
			ptCenter = Utility.UpdatePointElevation(ptCenter, m_level);

			// 获取法兰面方向向量
			string mainDir = Utility.GetValueFromXml(m_xml, "MainDir");
			XYZ faceNorm = Utility.GetptFormXml(mainDir, m_doc);
            faceNorm = Unit.CovertFromAPI(m_doc, faceNorm);

			String length = Utility.GetValueFromXml(m_xml, "Length");
			double dLength = Convert.ToDouble(length);
			dLength = Unit.CovertToAPI(dLength, m_doc);

			// The ends lie half the XML length on each side of the center along MainDir; for
			// example, center (0,0,0), direction X and length 2 give (-1,0,0) and (1,0,0).
			XYZ pt1 = ptCenter - faceNorm * dLength * 0.5;
			XYZ pt2 = ptCenter + faceNorm * dLength * 0.5;

			REVIT_Duct duct1 = GetLinkedDuct(pt1);
			REVIT_Duct duct2 = GetLinkedDuct(pt2);

			// If either end lacks a duct, the valve keeps its default size and nothing is
			// connected.
			if ( (duct1 == null) || (duct2 == null))
			{
				return;
			}

			// 阀门合并到风管中
			Duct reviDuct1 = m_doc.GetElement(duct1.m_createdEntityId) as Duct;
			// The valve's cross-section is copied from the first duct only.
			Utility.SetPara(ductValve, "风管宽度", reviDuct1.Width);
			Utility.SetPara(ductValve, "风管高度", reviDuct1.Height);

			ConnectorSet cs = ductValve.MEPModel.ConnectorManager.Connectors;
			ConnectorSetIterator csi =cs.ForwardIterator();
			csi.MoveNext();
			Connector conn1 = csi.Current as Connector;
			csi.MoveNext();
			Connector conn2 = csi.Current as Connector;
			// dOffset is the distance between the valve's first two connectors; each duct is cut
			// back to half of it from the center.
			double dOffset = conn1.Origin.DistanceTo(conn2.Origin);
			
			// 截断第一根管线
			Duct reviDuct = m_doc.GetElement(duct1.m_createdEntityId) as Duct;
			LocationCurve lc = reviDuct.Location as LocationCurve;
			Curve curLine = lc.Curve;
			
			XYZ ptCurLineP1 = curLine.GetEndPoint(0);
			XYZ ptCurLineP2 = curLine.GetEndPoint(1);
			XYZ ptTemp = ptCurLineP1 - ptCurLineP2;
			ptTemp = ptTemp.Normalize();
			// A duct is trimmed only if its axis is parallel to the valve direction within 0.001,
			// in either sense.
			if ((faceNorm.DistanceTo(ptTemp) < 0.001) || (faceNorm.DistanceTo(-ptTemp) < 0.001))
			{
				Line line = null;

				XYZ ptNew = null;
				// The endpoint that touches pt1 moves to half of dOffset from the center on that
				// duct's side. If neither endpoint touches pt1, the duct is left unchanged.
				if (ptCurLineP1.DistanceTo(pt1) < 0.001)
				{
					
					ptNew = ptCenter - ptTemp * dOffset * 0.5;
					line = Line.CreateBound(ptNew, ptCurLineP2);
				}
				else if (ptCurLineP2.DistanceTo(pt1) < 0.001)
				{
					ptNew = ptCenter + ptTemp * dOffset * 0.5;
					line = Line.CreateBound(ptCurLineP1, ptNew);
				}

				if (line != null)
				{
					lc.Curve = line;
					// The duct connector is looked up again at its new end and joined to the valve
					// connector at the same spot, if one is found.
					Connector linkedConn = GetLinkedDuctConnector(ptNew);
					if (linkedConn != null)
					{
						ConnectorSet csCurrent = ductValve.MEPModel.ConnectorManager.Connectors;

						foreach (Connector conn in csCurrent)
						{
							if (conn.Origin.DistanceTo(linkedConn.Origin) < 0.001)
							{
								conn.ConnectTo(linkedConn);
								break;
							}
						}
					}
				}
			}

			Duct reviDuct2 = m_doc.GetElement(duct2.m_createdEntityId) as Duct;
			// 截断第二根管线
			LocationCurve lc2 = reviDuct2.Location as LocationCurve;
			Curve curLine2 = lc2.Curve;

			XYZ ptCurLine2P1 = curLine2.GetEndPoint(0);
			XYZ ptCurLine2P2 = curLine2.GetEndPoint(1);
			XYZ ptTemp2 = ptCurLine2P1 - ptCurLine2P2;
			ptTemp2 = ptTemp2.Normalize();
			// The second duct is trimmed the same way on the pt2 side, using the same dOffset.
			if ((faceNorm.DistanceTo(ptTemp2) < 0.001) || (faceNorm.DistanceTo(-ptTemp2) < 0.001))
			{
				Line line2 = null;
				
				XYZ ptNew = null;
				if (ptCurLine2P1.DistanceTo(pt2) < 0.001)
				{
					ptNew = ptCenter - ptTemp2 * dOffset * 0.5;
					line2 = Line.CreateBound( ptNew, ptCurLine2P2);
				}
				else if (ptCurLine2P2.DistanceTo(pt2) < 0.001)
				{
					ptNew = ptCenter + ptTemp2 * dOffset * 0.5;
					line2 = Line.CreateBound( ptCurLine2P1, ptNew);
				}

				if (line2 != null)
				{
					lc2.Curve = line2;
					Connector linkedConn = GetLinkedDuctConnector(ptNew);
					if (linkedConn != null)
					{
						ConnectorSet csCurrent = ductValve.MEPModel.ConnectorManager.Connectors;

						foreach (Connector conn in csCurrent)
						{
							if (conn.Origin.DistanceTo(linkedConn.Origin) < 0.001)
							{
								conn.ConnectTo(linkedConn);
								break;
							}
						}
					}
				}
			}
		}
	}
}
