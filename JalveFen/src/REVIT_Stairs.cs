/*
 * Converts stair entities between an XML description and Revit stairs, in both directions. On
 * import, Draw reads the element name of m_xml and builds either a straight sketched run or a
 * spiral run between the two lowest levels. It then rebinds the stair to m_level with an explicit
 * height and base offset, and removes its railings. On export, GetXml walks a Stairs element's
 * runs, landings and railings and appends one XML node per piece under the parent node that
 * ExportXml supplies. All methods share the inherited m_doc, m_xmlDoc, m_level and m_xml fields,
 * and both directions convert lengths through Unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Xml;
using Autodesk.Revit.DB.Architecture;

namespace JalveFen
{
    class REVIT_Stairs : REVIT_Entity
    {
         /// <summary>
         /// Passes the application, the target level and the XML node of one stair to the base
         /// entity; m_level later becomes the base level the drawn stair is moved to.
         /// </summary>
         public REVIT_Stairs(UIApplication app, Level level, XmlNode node)
            : base(app, level, node)
        {


        }
         /// <summary>
         /// Leaves the inherited document, level and XML fields unset, so a caller must assign them
         /// before calling Draw or GetXml; GetStairsRailing fills the same fields on a
         /// REVIT_Railing built this way.
         /// </summary>
         public REVIT_Stairs()
         {

         }
         /// <summary>
         /// Chooses the builder from the XML element name: a line stair or an arc stair. Any other
         /// name creates nothing.
         /// </summary>
         public override void Draw()
         {
             string strName = m_xml.Name;
             if (strName == "TCH_LINESTAIR")
             {
                 DrawLineStair();
             }
             else if (strName == "TCH_ARCSTAIR")
             {
                 DrawArcStair();
             }


         }

         /// <summary>
         /// Builds a straight stair in several stages, each with its own transaction: edit scope
         /// start, type update, sketched run creation, scope commit, then ModifyStairs. Any
         /// exception is caught here and not rethrown, so a bad node leaves no stair and Draw still
         /// returns normally.
         /// </summary>
         private  void DrawLineStair()
         {
             // The run is first created between the two lowest levels; ModifyStairs later moves it
             // to m_level, so this pair only has to exist. With fewer than two levels nothing is
             // drawn.
             List<Level> levelList = Utility.GetSortedLevel(m_doc);
             if (levelList.Count < 2)
                 return;
          Level baseLevel = levelList[0];
          Level topLevel = levelList[1];

            StairsEditScope stairsEditScope = new StairsEditScope(m_doc, "New Stairs");
            ElementId newStairsId = stairsEditScope.Start(baseLevel.Id, topLevel.Id);

          Transaction trans = new Transaction(m_doc, "create line Stairs" );
          try
          {
              // StepWidth in the XML is read as the tread depth, while StairWidth is the width of
              // the whole run.
              string strStepHieght = Utility.GetValueFromXml(m_xml, "StepHeight");
              string strStepDepth = Utility.GetValueFromXml(m_xml, "StepWidth");
              string strStairWidth = Utility.GetValueFromXml(m_xml, "StairWidth");
              double dHeight = Convert.ToDouble(strStepHieght);
              double dDepth = Convert.ToDouble(strStepDepth);
              double dWidth = Convert.ToDouble(strStairWidth);

              // UpdateStairType starts and commits its own transactions. A Revit transaction
              // cannot be started while another is open on the document, so this call has to come
              // before trans.Start.
              UpdateStairType(dHeight, dDepth, dWidth, newStairsId);
 
              trans.Start();


              string strStartPoint = Utility.GetValueFromXml(m_xml, "Path//Start_Point");
              string strEndPoint = Utility.GetValueFromXml(m_xml, "Path//End_Point");
              XYZ pt1 = Utility.GetptFormXml(strStartPoint, m_doc);
              XYZ pt2 = Utility.GetptFormXml(strEndPoint, m_doc);
              // The width is converted only here. UpdateStairType received the raw XML value and
              // converts it itself.
              dWidth = Unit.CovertToAPI(dWidth, m_doc);

              // Rotating the end point 90 degrees about Z at the start point gives a direction at
              // right angles to the walk line. Example: start (0,0,0) and end (4,0,0) rotate to
              // (0,4,0), so vec becomes (0,1,0).
              Transform t = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI/2, pt1);
              XYZ newpt2 =  Utility.TransformPoint(pt2, t); 
                 
              XYZ vec = newpt2 - pt1;
             vec = new XYZ(vec.X, vec.Y, 0);
             vec = vec.Normalize();

              // pt11 and pt22 are the two side edges of the first tread, half the width either
              // side of the start point. With width 2 in the example they are (0,1,0) and
              // (0,-1,0).
              XYZ pt11 = pt1 + 0.5 * vec * dWidth;
              XYZ pt22 = pt1 - 0.5 * vec * dWidth;
              
              string strStepNum = Utility.GetValueFromXml(m_xml, "StepNum");
              // Convert.ToInt16 throws on text outside the short range; that exception ends in the
              // catch below. With a step count of 1 the path built further down has zero length,
              // which Line.CreateBound rejects.
              int num = Convert.ToInt16(strStepNum);
              vec = pt2 - pt1;
              double dDist = pt2.DistanceTo(pt1);
              // Step spacing is the full start-to-end distance divided by the step count. Example:
              // distance 4 with 4 steps gives 1.
              dDist = dDist / num;
              vec = vec.Normalize();
              IList<Curve> treadCurves = new List<Curve>();
              // Adds tread lines for steps 0 to num-2, spaced by dDist along the walk direction.
              // The last tread is added separately after the loop.
              for (int i = 0; i < num -1; ++i)
              {
                  XYZ tmppt1 = pt11 + i * vec * dDist;
                  XYZ tmppt2 = pt22 + i * vec * dDist;
                  treadCurves.Add(Line.CreateBound(tmppt1, tmppt2));
              }


              //endpt
              pt2 = pt1 + (num-1) * vec * dDist;
              XYZ tmppt111 = pt11 + (num-1) * vec * dDist;
              XYZ tmppt222 = pt22 + (num-1) * vec * dDist;
              treadCurves.Add(Line.CreateBound(tmppt111, tmppt222));

              Line line = Line.CreateBound(pt1, pt2);
              IList<Curve> stairPaths = new List<Curve>();
              stairPaths.Add(line);



              //stairs run边线
              Line l1 = Line.CreateBound(pt11, tmppt111);
              Line l2 = Line.CreateBound(pt22, tmppt222);
              IList<Curve> riserCurves = new List<Curve>();
              riserCurves.Add(l1);
              riserCurves. Add(l2);

              // Sketched runs may only be created while the StairsEditScope is open and inside a
              // transaction, which is why this call sits between trans.Start and the scope commit.
              StairsRun.CreateSketchedRun(m_doc, newStairsId,
              baseLevel.Elevation, riserCurves, treadCurves, stairPaths);

              trans.Commit();
             
              // The scope is committed with StairsWarningSwallower as its failure preprocessor.
              // ModifyStairs runs only after this commit, because it edits the finished Stairs
              // element in a plain transaction.
              stairsEditScope.Commit(new StairsWarningSwallower());

              ModifyStairs(newStairsId);               
          }
          catch(System.Exception ex)
          {
              // Rolls back only a transaction that is still open. If the failure came before
              // trans.Start, or after trans.Commit, there is nothing to roll back here.
              if (trans.GetStatus() == TransactionStatus.Started)
              {
                  trans.RollBack();
              } 
              if (!stairsEditScope.IsPermitted)
              {
                  stairsEditScope.Cancel();
              }
          }
         }

         //修改楼梯类型
         private StairsType UpdateStairType(double dStepHeight, double dStepDepth, double dStairWidth, ElementId stairsId)
         {
             StairsType stairType = null;
             double dHeight = Unit.CovertToAPI(dStepHeight, m_doc);
             double dDepth = Unit.CovertToAPI(dStepDepth, m_doc);
             double dWidth = Unit.CovertToAPI(dStairWidth, m_doc);

             Element stairsElem = m_doc.GetElement(stairsId);
             //get type
             ElementId typeId = stairsElem.GetTypeId();
             StairsType stairsType = m_doc.GetElement(typeId) as StairsType;

             double dStairTypeHeight = 0;
             double dStairTypeDepth = 0;
             double dStairTypeWidth = 0;
             Utility.GetPara(stairsType, BuiltInParameter.STAIRS_ATTR_MAX_RISER_HEIGHT, ref dStairTypeHeight);
             Utility.GetPara(stairsType, BuiltInParameter.STAIRS_ATTR_TREAD_DEPTH_PARAM, ref dStairTypeDepth);
             Utility.GetPara(stairsType, BuiltInParameter.STAIRS_ATTR_MINIMUM_RUN_WIDTH, ref dStairTypeWidth);
             // Three comparisons are made: the type's maximum riser height must be at least the
             // requested height, and the requested depth and width must be at least the type's
             // values, each with a 0.001 tolerance in API units.
             if (dStairTypeHeight + 0.001 > dHeight && dDepth + 0.001 > dStairTypeDepth
                 && dWidth + 0.001 > dStairTypeWidth)
             {
                 return stairsType;
             }
             if (null == stairType)
             {
                 Transaction trans = null;
                 try
                 {
                        // The new type name embeds the XML step height and depth rounded to whole
                        // numbers by "F0". For example, 150.4 and 280 give "150" and "280".
                        // Duplicate fails if a type with that name already exists, and that
                        // failure ends in the catch, which keeps the old type.
                        string strTypeName = string.Format("{0:F0}", dStepHeight) +
                                "mm 最大踢面" + string.Format("{0:F0}", dStepDepth) + "mm 梯段";
                     trans = new Transaction(m_doc, "create stairstype");
                     trans.Start();
                     ElementType ent = stairsType.Duplicate(strTypeName);
                     StairsType stairsType1 = ent as StairsType;
                     Utility.SetPara(stairsType1, BuiltInParameter.STAIRS_ATTR_MAX_RISER_HEIGHT, dHeight);
                     Utility.SetPara(stairsType1, BuiltInParameter.STAIRS_ATTR_TREAD_DEPTH_PARAM, dDepth);
                     Utility.SetPara(stairsType1, BuiltInParameter.STAIRS_ATTR_MINIMUM_RUN_WIDTH, dWidth);

                     stairType = stairsType1;
                     trans.Commit();


                     // The type change uses a separate transaction from the duplication. The catch
                     // only rolls back the first one, so a failure here keeps the new type but
                     // leaves the stair on its old one.
                     Transaction trans1 = new Transaction(m_doc, "modify stairstype");
                     trans1.Start();
                     Stairs stairs = m_doc.GetElement(stairsId) as Stairs;
                     stairs.ChangeTypeId(stairsType1.Id);
                     trans1.Commit();
                 }
                 catch (System.Exception ex)
                 {
                     if (trans != null && trans.HasStarted() && !trans.HasEnded())
                     {
                         trans.RollBack();
                     }
                     stairType = stairsType;
                 }
             }
             return stairType;
         }

         /// <summary>
         /// Builds a spiral stair from three XML path points (start, middle, end). It uses the same
         /// edit-scope, transaction and ModifyStairs sequence as the line stair, but does no type
         /// update, so it starts its transaction at once. As in DrawLineStair, exceptions are
         /// caught and not rethrown.
         /// </summary>
         private void DrawArcStair()
         {
             List<Level> levelList = Utility.GetSortedLevel(m_doc);
             if (levelList.Count < 2)
                 return;
             Level baseLevel = levelList[0];
             Level topLevel = levelList[1];

             StairsEditScope stairsEditScope = new StairsEditScope(m_doc, "New Stairs");
             ElementId newStairsId = stairsEditScope.Start(baseLevel.Id, topLevel.Id);

             Transaction trans = new Transaction(m_doc, "Acreate arc Stairs");
             try
             {
                 trans.Start();

                 string strStartPoint = Utility.GetValueFromXml(m_xml, "Path//Start_Point");
                 string strEndPoint = Utility.GetValueFromXml(m_xml, "Path//End_Point");
                 string strMidPoint = Utility.GetValueFromXml(m_xml, "Path//Mid_Point");
                 XYZ pt1 = Utility.GetptFormXml(strStartPoint, m_doc);
                 XYZ pt2 = Utility.GetptFormXml(strEndPoint, m_doc);
                 XYZ pt3 = Utility.GetptFormXml(strMidPoint, m_doc);

                 double dRadius = 0;
                 double dBeginAngle = 0;
                 double dOpenSize = 0;
                 bool bIsUnwindDown = true;
                 XYZ center = null;
                 // GetArcInfo derives the centre, radius, start angle, swept angle and turn
                 // direction of the arc through the three points. CreateSpiralRun needs these
                 // values instead of the points themselves.
                 Utility.GetArcInfo(m_app, pt1, pt3, pt2,
                     ref center, ref dRadius, ref dBeginAngle, ref dOpenSize, ref bIsUnwindDown);


                 double dWalkWidth = Unit.CovertFromAPI(m_doc, dRadius);
                 // Center justification places the run's width evenly either side of the arc
                 // through the three points, so that arc is the walk line.
                 StairsRun.CreateSpiralRun(m_doc, newStairsId, center,
                     dRadius, dBeginAngle, dOpenSize, bIsUnwindDown, StairsRunJustification.Center);

                 trans.Commit();

                 stairsEditScope.Commit(new StairsWarningSwallower());
                 ModifyStairs(newStairsId);               
             }
             catch (System.Exception ex)
             {
                 // HasEnded is false both before Start and while the transaction is open, so this
                 // check covers both cases.
                 if (!trans.HasEnded())
                 {
                     trans.RollBack();
                 }
                 if (!stairsEditScope.IsPermitted)
                 {
                     stairsEditScope.Cancel();
                 }
             }
         }

         //根据踏步高度和踏步数计算楼梯高度
         private double GetStairHeightFromXml()
         {
             string strHeight = Utility.GetValueFromXml(m_xml, "StepHeight");
             string strNum = Utility.GetValueFromXml(m_xml, "StepNum");
             double dHeight = Convert.ToDouble(strHeight);
             dHeight = Unit.CovertToAPI(dHeight, m_doc);

             int nNum = Convert.ToInt16(strNum);
             // The stair height is the riser height multiplied by the number of risers.
             return dHeight * nNum;
         }


         //楼梯的高度约束
         private void ModifyStairs(ElementId StairsId)
         {

             string strElevation = Utility.GetValueFromXml(m_xml, "Elevation");
             double dElevation = Convert.ToDouble(strElevation);
             dElevation = Unit.CovertToAPI(dElevation, m_doc);
             double dOffset = GetStairHeightFromXml();


             Transaction trans = new Transaction(m_doc, "modify");
             trans.Start();
             FailureHandlingOptions op = trans.GetFailureHandlingOptions();
             // The same StairsWarningSwallower preprocessor is attached here, so failures raised
             // by these parameter changes on commit go through it.
             op.SetFailuresPreprocessor(new StairsWarningSwallower());
             trans.SetFailureHandlingOptions(op);

             Stairs stairs = m_doc.GetElement(StairsId) as Stairs;
             // An ElementId of -1 is the invalid id. Setting it as the top level detaches the
             // stair from a top level, so the explicit height set next applies. The parameters are
             // set in this order: top level, height, base level, offset.
             ElementId invalidElementId = new ElementId(-1);
             Utility.SetPara(stairs, BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, invalidElementId);
             Utility.SetPara(stairs, BuiltInParameter.STAIRS_STAIRS_HEIGHT, dOffset);
             Utility.SetPara(stairs, BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, m_level.Id);
             Utility.SetPara(stairs, BuiltInParameter.STAIRS_BASE_OFFSET, dElevation);

             trans.Commit();

             //删除栏杆
             DeleteRailing(stairs);

         }

         private void DeleteRailing(Stairs stairs)
         {
             Transaction trans = new Transaction(m_doc, "Delete Railings");
             trans.Start();
             // Railings associated with the stair are deleted in their own transaction after the
             // height change. If the stair has none, the transaction simply commits with no
             // changes.
             ICollection<ElementId> col = stairs.GetAssociatedRailings();
             foreach (ElementId id in col)
             {
                 m_doc.Delete(id);
             }

             trans.Commit();
         }

         /// <summary>
         /// Exports only Stairs elements; any other element passed in is ignored.
         /// </summary>
         public override void GetXml(Element ent, ref LevelEnityXmlData xmlData)
         {
             Stairs stair = ent as Stairs;
             if (stair != null)
             {
                 GetXml(stair, ref xmlData);
             }
         }

         /// <summary>
         /// Sets m_level from the stair's base-level parameter, when one is found, before anything
         /// else. The run, landing and railing writers all place their nodes under that level and
         /// measure heights from it. Runs are written first, then landings, then railings.
         /// </summary>
         private void GetXml(Stairs stair, ref LevelEnityXmlData xmlData)
         {
             ICollection<ElementId> landIds = stair.GetStairsLandings();
             ICollection<ElementId> runIds = stair.GetStairsRuns();
             ICollection<ElementId> supportIds = stair.GetStairsSupports();
             ICollection<ElementId> railingIds = stair.GetAssociatedRailings();

             //get level
             ElementId levelId = null;
             Utility.GetPara(stair, BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, ref levelId);
             if (levelId != null)
             {
                 Element levelelem = m_doc.GetElement(levelId);
                 m_level = levelelem as Level;
             }


             //get stairs run.
             foreach (ElementId id in runIds)
             {
                 Element elem = m_doc.GetElement(id);
                 StairsRun run = elem as StairsRun;
                 if (null != run)
                 {

                    

                     CurveLoop Loop = run.GetStairsPath();
                     // Only runs whose walk path is a single curve are exported. A path of several
                     // curves produces no run node.
                     if (Loop.Count() == 1)
                     {
                         foreach (Curve curve in Loop)
                         {
                             if (curve is Line)
                             {
                                 Line line = curve as Line;
                                 GetLinStairXml(stair, run, line, ref xmlData);
                             }
                             else
                             {
                                 // Every curve that is not a Line is treated as an Arc;
                                 // GetArcStairsXml then reads it as an arc.
                                 Arc line = curve as Arc;
                                 GetArcStairsXml(stair, run, line, ref xmlData);
                             }
                         }
                     }
                 }
             }

             foreach (ElementId id in landIds)
             {
                 Element elem = m_doc.GetElement(id);
                 StairsLanding land = elem as StairsLanding;
                 if (null != land)
                 {
                     GetStairsLandingXml(land, ref xmlData);
                 }
             }

             foreach (ElementId id in railingIds)
             {
                 Element elem = m_doc.GetElement(id);
                 Railing rail = elem as Railing;
                 if (null != rail)
                 {
                     GetStairsRailing(rail, ref xmlData);
                 }
             }


         }

         /// <summary>
         /// Writes one straight run as a TCH_LINESTAIR node. Its children are width, tread depth,
         /// riser count, riser height, rotation, location point, base elevation, the path line and
         /// the run's id, with lengths converted out of API units.
         /// </summary>
         private void GetLinStairXml(Stairs stair, StairsRun run,  Line line, ref LevelEnityXmlData xmlData)
         {
             XmlNode parentNode = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, stair);
             if (null == parentNode)
                 return;
             XmlNode node = m_xmlDoc.CreateElement("TCH_LINESTAIR");
             Utility.SetAttribute(m_xmlDoc, node, "name", "楼梯");
             XmlNode widthNode = m_xmlDoc.CreateElement("StairWidth");
             Utility.SetAttribute(m_xmlDoc, widthNode, "name", "楼梯宽度");
             //使用梯段宽度而不是stair的type的属性
             double dWidth = run.ActualRunWidth;
             // When the run reports a width of about zero, the stair type's minimum run width is
             // used instead.
             if (Math.Abs(dWidth) < 0.001)
             {
                 ElementId typeid = stair.GetTypeId();
                 if (typeid != null)
                 {
                     Utility.GetPara(m_doc.GetElement(typeid), BuiltInParameter.STAIRS_ATTR_MINIMUM_RUN_WIDTH, ref dWidth);
                 }
             }
             double dWidth1 = Unit.CovertFromAPI(m_doc, dWidth);
             widthNode.InnerText = dWidth1.ToString();
             node.AppendChild(widthNode);

             //获取深度
             XmlNode depthNode = m_xmlDoc.CreateElement("StepWidth");
             Utility.SetAttribute(m_xmlDoc, depthNode, "name", "踏步宽度");
             // Tread depth and riser height come from the Stairs element, not the run, so every
             // run of one stair exports the same two values.
             double dDepth = stair.ActualTreadDepth;
             dDepth = Unit.CovertFromAPI(m_doc, dDepth);
             depthNode.InnerText = dDepth.ToString();
             node.AppendChild(depthNode);

             //获得楼梯级数
             int step = run.ActualRisersNumber;
             XmlNode stepNode = m_xmlDoc.CreateElement("StepNum");
             Utility.SetAttribute(m_xmlDoc, stepNode, "name", "踏步数");
             stepNode.InnerText = step.ToString();
             node.AppendChild(stepNode);

             //高度
             XmlNode heightNode = m_xmlDoc.CreateElement("StepHeight");
             Utility.SetAttribute(m_xmlDoc, heightNode, "name", "踏步高度");
             double dHeight = stair.ActualRiserHeight;
             dHeight = Unit.CovertFromAPI(m_doc, dHeight);
             heightNode.InnerText = dHeight.ToString();
             node.AppendChild(heightNode);


             //求旋转角度
             XYZ pt1 = line.GetEndPoint(0);
             XYZ pt2 = line.GetEndPoint(1);
             XYZ vec = pt2 - pt1;
             XYZ vec1 = new XYZ(vec.X, vec.Y, 0);
             double dAngle1 = XYZ.BasisX.AngleOnPlaneTo(vec1,XYZ.BasisZ);
             // The stored rotation is the path direction's angle from +X minus 90 degrees. A path
             // along +Y gives 0, and a path along +X gives -π/2.
             double dAngle = dAngle1 - Math.PI / 2;
             XmlNode angleNode = m_xmlDoc.CreateElement("Angle");
             Utility.SetAttribute(m_xmlDoc, angleNode, "name", "旋转角度");
             angleNode.InnerText = dAngle.ToString();
             node.AppendChild(angleNode);

             //求位置
             Transform t = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, pt1);
             XYZ newpt2 = Utility.TransformPoint(pt2, t);
             XYZ vec2d = new XYZ(newpt2.X, newpt2.Y, 0) - new XYZ(pt1.X, pt1.Y, 0);
             vec2d = vec2d.Normalize();
             XYZ ptstart = pt1 + vec2d*dWidth*0.5;
             // For a single-run stair, the location's Z becomes the path start height above
             // m_level instead of an absolute elevation.
             if (stair.GetStairsRuns().Count == 1)//如果位楼梯段的大小为1，需要计算位置点的高度
             {
                 ptstart = new XYZ(ptstart.X, ptstart.Y, (pt1.Z - m_level.Elevation));
             }
             XmlNode startptNode = m_xmlDoc.CreateElement("Location");
             Utility.SetAttribute(m_xmlDoc, startptNode, "name", "位置点");
             ptstart = Unit.CovertFromAPI(m_doc, ptstart);
             startptNode.InnerText = Utility.XYZtoString(ptstart);
             node.AppendChild(startptNode);

            


             //获取楼梯的高度
             XmlNode elevationNode = m_xmlDoc.CreateElement("Elevation");
             Utility.SetAttribute(m_xmlDoc, elevationNode, "name", "底标高");
             // Base elevation is the run's top elevation minus its height. For a single run it is
             // replaced by the path start's height above m_level.
             double dElevation = run.TopElevation - run.Height;
             if (stair.GetStairsRuns().Count == 1)
             {
                 dElevation = pt1.Z - m_level.Elevation;
             }
             dElevation = Unit.CovertFromAPI(m_doc, dElevation);
             elevationNode.InnerText = dElevation.ToString();
             node.AppendChild(elevationNode);


             //get path
             XmlNode pathNode = m_xmlDoc.CreateElement("Path");
             Utility.SetAttribute(m_xmlDoc, pathNode, "name", "路径");
             node.AppendChild(pathNode);
             Utility.GetLineXml(line, m_xmlDoc, m_doc, pathNode, false);

             Utility.GetIdXml(run, node, m_xmlDoc);

             parentNode.AppendChild(node);

         }

         /// <summary>
         /// Writes one curved run as a TCH_ARCSTAIR node. Its children are riser count and height,
         /// outer and inner radius, start and central angles, centre location, base elevation, the
         /// path's start, middle and end points, and the run's id.
         /// </summary>
         private void GetArcStairsXml(Stairs stair, StairsRun run, Arc arc, ref LevelEnityXmlData xmlData)
         {
             XmlNode parentNode = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, stair);
             if (null == parentNode)
                 return;
             XmlNode node = m_xmlDoc.CreateElement("TCH_ARCSTAIR");
             Utility.SetAttribute(m_xmlDoc, node, "name", "楼梯");

             //获得楼梯级数
             int step = run.ActualRisersNumber;
             XmlNode stepNode = m_xmlDoc.CreateElement("StepNum");
             Utility.SetAttribute(m_xmlDoc, stepNode, "name", "踏步数");
             stepNode.InnerText = step.ToString();
             node.AppendChild(stepNode);

             //高度
             XmlNode heightNode = m_xmlDoc.CreateElement("StepHeight");
             Utility.SetAttribute(m_xmlDoc, heightNode, "name", "踏步高度");
             double dHeight = stair.ActualRiserHeight;
             dHeight = Unit.CovertFromAPI(m_doc, dHeight);
             heightNode.InnerText = dHeight.ToString();
             node.AppendChild(heightNode);

             double dWidth = run.ActualRunWidth;
             if (Math.Abs(dWidth) < 0.001)
             {
                 ElementId typeid = stair.GetTypeId();
                 if (typeid != null)
                 {
                     Utility.GetPara(m_doc.GetElement(typeid), BuiltInParameter.STAIRS_ATTR_MINIMUM_RUN_WIDTH, ref dWidth);
                 }
             }

             //外圆半径
             XmlNode wideNode = m_xmlDoc.CreateElement("ExcircleRadius");
             Utility.SetAttribute(m_xmlDoc, wideNode, "name", "外圆半径");
             // The path arc is the centre line, so the outer and inner radii are its radius plus
             // or minus half the width. Example: radius 3 and width 1 give 3.5 and 2.5.
             double dRadius = arc.Radius + dWidth*0.5;
             dRadius = Unit.CovertFromAPI(m_doc, dRadius);
             wideNode.InnerText = dRadius.ToString();
             node.AppendChild(wideNode);

             //inner
             XmlNode InnerNode = m_xmlDoc.CreateElement("InnerCircleRadius");
             Utility.SetAttribute(m_xmlDoc, InnerNode, "name", "内圆半径");
             double dinner = arc.Radius - dWidth * 0.5;
             dinner = Unit.CovertFromAPI(m_doc, dinner);
             InnerNode.InnerText = dinner.ToString();
             node.AppendChild(InnerNode);

             //计算角度和起始位置还有中点
             XYZ pt1 = XYZ.Zero;
             XYZ pt3 = XYZ.Zero;
             Utility.GetArcPoints(arc, ref pt1, ref pt3);
             XYZ center1 = arc.Center;
             XYZ ptstart = arc.GetEndPoint(0);


             XYZ rotVec = pt1 - center1;
             // The start angle is measured to the first point from GetArcPoints, unless the arc's
             // own start lies more than 0.001 from it; in that case the second point is used.
             if (ptstart.DistanceTo(pt1) > 0.001)
             {
                 rotVec = pt3 - center1;
             }
             double dRotAngle = XYZ.BasisX.AngleOnPlaneTo(rotVec, XYZ.BasisZ);
             XmlNode angleNode = m_xmlDoc.CreateElement("StartAngle");
             Utility.SetAttribute(m_xmlDoc, angleNode, "name", "起始角度");
             angleNode.InnerText = dRotAngle.ToString();
             node.AppendChild(angleNode);

             //angle  （需要求出是顺时针还是逆时针）
             rotVec = pt1 - center1;
             XYZ rotVec1 = pt3 - center1;
             // The central angle is measured counterclockwise about Z from the first point to the
             // second point. It is negated when the arc's start does not match the first point, so
             // the sign records the turning direction.
             double dAngle = rotVec.AngleOnPlaneTo(rotVec1, XYZ.BasisZ);
             if (ptstart.DistanceTo(pt1) > 0.001)
             {
                 dAngle *= (-1);
             }
             XmlNode AngleNode = m_xmlDoc.CreateElement("CentralAngle");
             Utility.SetAttribute(m_xmlDoc, AngleNode, "name", "圆心角");
             AngleNode.InnerText = dAngle.ToString();
             node.AppendChild(AngleNode);



             //求位置点
             XYZ center = center1;
             // For a single-run stair the centre's Z becomes its height above m_level; otherwise
             // it stays absolute.
             if (stair.GetStairsRuns().Count == 1)
             {
                 center = new XYZ(center.X, center.Y, center.Z - m_level.Elevation);
             }
             center = Unit.CovertFromAPI(m_doc, center);
             XmlNode positionNode = m_xmlDoc.CreateElement("Location");
             Utility.SetAttribute(m_xmlDoc, positionNode, "name", "位置点");
             positionNode.InnerText = Utility.XYZtoString(center);
             node.AppendChild(positionNode);




             //获取楼梯的高度
             XmlNode elevationNode = m_xmlDoc.CreateElement("Elevation");
             Utility.SetAttribute(m_xmlDoc, elevationNode, "name", "底标高");
           
             double dElevation = run.TopElevation - run.Height;
             if (stair.GetStairsRuns().Count == 1)
             {
                 dElevation = center1.Z - m_level.Elevation;
             }
             double dElevation1 = Unit.CovertFromAPI(m_doc, dElevation);
             elevationNode.InnerText = dElevation1.ToString();
             node.AppendChild(elevationNode);



             //path node
             XmlNode pathNode = m_xmlDoc.CreateElement("Path");
             Utility.SetAttribute(m_xmlDoc, pathNode, "name", "路径");
             node.AppendChild(pathNode);

             //start
             pt1 = arc.GetEndPoint(0);
             // For a single run, each path point takes dElevation as its Z. That value is still in
             // API units and relative to m_level here, and it is converted together with the point
             // on the next line.
             if (stair.GetStairsRuns().Count == 1)
             {
                 pt1 = new XYZ(pt1.X, pt1.Y, dElevation);
             }
             pt1 = Unit.CovertFromAPI(m_doc, pt1);
             XmlNode ptNode1 = m_xmlDoc.CreateElement("Start_Point");
             Utility.SetAttribute(m_xmlDoc, ptNode1, "name", "起点");
             ptNode1.InnerText = Utility.XYZtoString(pt1);
             pathNode.AppendChild(ptNode1);


             //mid
             XYZ pt2 = arc.Evaluate(0.5, true);
             if (stair.GetStairsRuns().Count == 1)
             {
                 pt2 = new XYZ(pt2.X, pt2.Y, dElevation);
             }
             pt2 = Unit.CovertFromAPI(m_doc, pt2);
             XmlNode ptNode2 = m_xmlDoc.CreateElement("Mid_Point");
             Utility.SetAttribute(m_xmlDoc, ptNode2, "name", "中点");
             ptNode2.InnerText = Utility.XYZtoString(pt2);
             pathNode.AppendChild(ptNode2);


             //end
             pt3 = arc.GetEndPoint(1);
             if (stair.GetStairsRuns().Count == 1)
             {
                 pt3 = new XYZ(pt3.X, pt3.Y, dElevation);
             }
             pt3 = Unit.CovertFromAPI(m_doc, pt3);
             XmlNode ptNode3 = m_xmlDoc.CreateElement("End_Point");
             Utility.SetAttribute(m_xmlDoc, ptNode3, "name", "终点");
             ptNode3.InnerText = Utility.XYZtoString(pt3);
             pathNode.AppendChild(ptNode3);

             Utility.GetIdXml(run, node, m_xmlDoc);

             parentNode.AppendChild(node);
         }


         /// <summary>
         /// Exports a landing as a TCH_SLAB node. It holds the thickness, a fixed upward normal,
         /// and one point, angle and show flag per footprint curve, numbered from 1.
         /// </summary>
         private void GetStairsLandingXml(StairsLanding land, ref LevelEnityXmlData xmlData)
         {
             XmlNode parentNode = ExportXml.GetEnitySpecialXml(ref xmlData, m_level, land);
             if (null == parentNode)
                 return;
             XmlNode node = m_xmlDoc.CreateElement("TCH_SLAB");
             Utility.SetAttribute(m_xmlDoc, node, "name", "楼梯平台");

             //floor thick
             double dthick = land.Thickness;
             dthick = Unit.CovertFromAPI(m_doc, dthick);
             XmlNode thickNode = m_xmlDoc.CreateElement("Flr_thick");
             Utility.SetAttribute(m_xmlDoc, thickNode, "name", "厚度");
             thickNode.InnerText = dthick.ToString();
             node.AppendChild(thickNode);  

             //萃取法线向量
             XmlNode VecNode = m_xmlDoc.CreateElement("VtNormal");
             Utility.SetAttribute(m_xmlDoc, VecNode, "name", "方向");
             XYZ vec = XYZ.BasisZ;
             VecNode.InnerText = Utility.XYZtoString(vec);
             node.AppendChild(VecNode);


             //获取坐标点
             XmlNode sectionNode = m_xmlDoc.CreateElement("Baseline");
             Utility.SetAttribute(m_xmlDoc, sectionNode, "name", "截面参数");
             node.AppendChild(sectionNode);
             CurveLoop loop = land.GetFootprintBoundary();
             int num = 0;
             double dElevation = land.BaseElevation;
             // Each footprint curve contributes its start point, placed at the landing's base
             // elevation, so the boundary is written as a flat loop of vertices.
             foreach (Curve curve in loop)
             {
                 num++;
                 XYZ pt = curve.GetEndPoint(0);
                 pt = new XYZ(pt.X, pt.Y, dElevation);
                 XmlNode point = m_xmlDoc.CreateElement("Point_" + num);
                 Utility.SetAttribute(m_xmlDoc, point, "name", "第" + num + "点");
                 pt = Unit.CovertFromAPI(m_doc, pt);
                 point.InnerText = Utility.XYZtoString(pt);
                 sectionNode.AppendChild(point);


                 //角度
                 double dRotAngle = 0;
                 // Straight edges keep an angle of 0. For an arc, the angle from its start to its
                 // end is measured counterclockwise about Z. When GetArcPoints' first point is not
                 // the arc's start, a full turn is subtracted; for example, π/2 becomes -3π/2.
                 if (curve is Arc)
                 {
                     Arc arc = curve as Arc;


                     XYZ pt1 = XYZ.Zero;
                     XYZ pt2 = XYZ.Zero;

                     pt1 = arc.GetEndPoint(0);
                     pt2 = arc.GetEndPoint(1);

                     XYZ center = arc.Center;
                     XYZ vec1 = pt1 - center;
                     XYZ vec2 = pt2 - center;
                     dRotAngle = vec1.AngleOnPlaneTo(vec2, XYZ.BasisZ);


                     XYZ ptStart = XYZ.Zero;
                     XYZ ptEnd = XYZ.Zero;
                     Utility.GetArcPoints(arc, ref ptStart, ref ptEnd);
                     if (ptStart.DistanceTo(pt1) > 0.001)
                     {
                         dRotAngle -= 2 * Math.PI;
                     }
                 }
                 XmlNode angleNode = m_xmlDoc.CreateElement("Ang_" + num);
                 Utility.SetAttribute(m_xmlDoc, angleNode, "name", "圆心角" + num);
                 angleNode.InnerText = dRotAngle.ToString();
                 sectionNode.AppendChild(angleNode);


                 // The show flag is written as 1 for every vertex.
                 int bshow = 1;
                 XmlNode showNode = m_xmlDoc.CreateElement("Show_" + num);
                 Utility.SetAttribute(m_xmlDoc, showNode, "name", "点" + num + "是否显示");
                 showNode.InnerText = bshow.ToString();
                 sectionNode.AppendChild(showNode);

             }



           

             Utility.GetIdXml(land, node, m_xmlDoc);

             parentNode.AppendChild(node);
         }

         /// <summary>
         /// Export of a railing is handed to REVIT_Railing. That object is built with the
         /// parameterless constructor, so the document, XML document, level and application are
         /// copied to it first; without them its GetXml would have no document to read from.
         /// </summary>
         private void GetStairsRailing(Railing rail, ref LevelEnityXmlData xmlData)
         {
             REVIT_Entity ent = new REVIT_Railing();
             ent.m_doc = this.m_doc;
             ent.m_xmlDoc = this.m_xmlDoc;
             ent.m_level = this.m_level;
             ent.m_app = this.m_app;
             ent.GetXml(rail, ref xmlData);
         }

        
    }
}
