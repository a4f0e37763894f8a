/*
 * Opens a DWG file with Teigha and, in one pass, pulls out data that a COM client reads back
 * through getter methods. It collects the linetype scale and linear units, dimension and table
 * handles with their block names and anchor points, and hatch boundary loops flattened into number
 * arrays. It also collects clip polygons of block references that carry a spatial filter, and
 * flags for proxy entities from one application. SetFileInfo resets every collection and has to
 * run before any getter; GetRelation opens the database and ReadDimBlockRelation walks every block
 * table record filling the fields. Handle lists come back as '|'-joined strings, and detail for
 * each handle is looked up in hashtables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Teigha.Runtime;
using Teigha.DatabaseServices;
using Teigha.DatabaseServices.Filters;
using System.Runtime.InteropServices;
using Teigha.Geometry;


namespace DWGDimensionBlockRelation
{
    /// <summary>
    /// COM-creatable implementation of DWGDimBlockRelationInf; with ClassInterfaceType.None, COM
    /// clients reach it only through that interface's members, so the public DimPoints field is
    /// visible to .NET callers only.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6A79556D-C44A-4915-85DF-770803F37F53")]
    [ProgId("DWGDimensionBlockRelation.DimensionBlockRelation")]    
    public class DimensionBlockRelation: DWGDimBlockRelationInf
    {
        /// <summary>
        /// Linetype scale (Ltscale) of the last file read.
        /// </summary>
        private double AllScale;
        /// <summary>
        /// Linear units setting (Lunits) of the last file read, returned unchanged.
        /// </summary>
        private int AllUnit;
        /// <summary>
        /// Alternating handle and name pairs joined by '|', for example two dimensions give
        /// "H1|B1|H2|B2"; for tables the name is the table's Name.
        /// </summary>
        private string DimRelations;
        private string FileName;
        /// <summary>
        /// Maps a dimension or table handle string to a boxed Point3d: the dimension block position
        /// or the table position.
        /// </summary>
        public Hashtable DimPoints;
        /// <summary>
        /// Maps a hatch handle to a List&lt;double[]&gt;, one array per kept loop, five numbers per
        /// edge.
        /// </summary>
        private Hashtable Hatchs;
        /// <summary>
        /// Maps a hatch handle to an int[] of loop types indexed like that hatch's list in Hatchs;
        /// the array has one slot per original loop, so trailing slots stay 0 when loops were
        /// skipped.
        /// </summary>
        private Hashtable HatchHoleInfos;
        /// <summary>
        /// '|'-joined handles of hatches that yielded at least one loop; each is a key in Hatchs
        /// and HatchHoleInfos.
        /// </summary>
        private string Hatchhandles;
        /// <summary>
        /// '|'-joined handles of block references that have a SPATIAL filter; these are the keys of
        /// ClipPoints.
        /// </summary>
        private string ClipBlockRefHandles;
        /// <summary>
        /// Maps a block reference handle to its clip boundary as [x0, y0, x1, y1, ...] in the
        /// coordinates of the space that holds the reference.
        /// </summary>
        private Hashtable ClipPoints;
        /// <summary>
        /// Names of layers found locked while reading; used to tell whether a proxy entity sits on
        /// a locked layer.
        /// </summary>
        private List<string> LockLayers;
        private DWGStatusTypes Status;//对dwg图纸的加密状态进行记录
        /// <summary>
        /// Entry point for COM clients: replaces all collections and the status so each call starts
        /// empty, then reads the whole file synchronously. Until it has run once, the hashtables
        /// are null and getters that read them throw. Exceptions from reading the file reach the
        /// caller.
        /// </summary>
        public void SetFileInfo(string FilePath)
        {
            DimPoints = new Hashtable();
            Hatchs = new Hashtable();
            HatchHoleInfos = new Hashtable();
            ClipPoints = new Hashtable();
            LockLayers = new List<string>();
            Status = DWGStatusTypes.None;
            FileName = FilePath;            
            GetRelation();
        }
        /// <summary>
        /// Loads the file into a temporary database, keeps the two header values, and runs the
        /// extraction while the database is still open; after the using blocks end only strings,
        /// numbers and Point3d values remain.
        /// </summary>
        private void GetRelation()
        {
            // A Services instance has to exist before a Database is created; the nesting disposes
            // the database first and the services last.
            using (Services acsvcs = new Services())
            {
                using (Database pDB = new Database(false, false))
                {
                    // Opens for reading with sharing allowed, code page conversion enabled and an
                    // empty password.
                    pDB.ReadDwgFile(FileName, FileOpenMode.OpenForReadAndAllShare, true, "");                    
                    AllScale = pDB.Ltscale;
                    AllUnit = pDB.Lunits;
                    ReadDimBlockRelation(pDB);
                }                
            }
        }


        /// <summary>
        /// Makes one pass over every block table record, including model and paper space and block
        /// definitions, and sorts each object by DXF class name: proxy entities set status flags,
        /// INSERTs with a spatial filter give clip polygons, and dimensions, hatches and tables
        /// give relation entries and boundary data.
        /// </summary>
        private void ReadDimBlockRelation(Database pDb)
        {
            // Accumulators start empty; each entry is appended with a leading '|' and the first
            // one is trimmed at the end.
            DimRelations = "";
            Hatchhandles = "";
            ClipBlockRefHandles = "";
            //解锁dwg图纸中被锁定的图层
            using (LayerTable acLyrTbl = pDb.LayerTableId.GetObject(OpenMode.ForWrite) as LayerTable)
            {
                // Erased layer records are skipped; unlocking changes only the in-memory database
                // opened here.
                foreach (ObjectId acObjId in acLyrTbl)
                {
                    if (!acObjId.IsErased)
                    {
                        using (LayerTableRecord acLyrTblRec = acObjId.GetObject(OpenMode.ForWrite) as LayerTableRecord)
                        {
                            if (acLyrTblRec.IsLocked)
                            {
                                // Recorded before unlocking so the proxy check below still knows
                                // which layers were locked.
                                LockLayers.Add(acLyrTblRec.Name);
                                acLyrTblRec.IsLocked = false;
                            }
                        }
                    }
                }
            }


            using (BlockTable acBlkTbl = pDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable)
            {
                foreach (ObjectId blkId in acBlkTbl)
                {
                    using (BlockTableRecord acBlkTblRec = blkId.GetObject(OpenMode.ForRead) as BlockTableRecord)
                    {
                        foreach (ObjectId id in acBlkTblRec)
                        {
                            try
                            {
                                // The proxy check stops once both flags are set; after that, proxy
                                // entities fall through to the other branches and match none of
                                // them.
                                if ((((Status & DWGStatusTypes.HasTZPorxyInLockLayer) == 0) || ((Status & DWGStatusTypes.HasTZPorxyInUnLockLayer) == 0)) && (id.ObjectClass.DxfName == "ACAD_PROXY_ENTITY"))
                                {
                                    using (ProxyEntity pro = id.GetObject(OpenMode.ForWrite) as ProxyEntity)
                                    {
                                        // The application description is matched against a fixed
                                        // text; proxies from other applications leave the status
                                        // unchanged.
                                        if ((pro != null) && (pro.ApplicationDescription.Contains("天正")))
                                        {
                                            // Flags accumulate with |=, so a file can end with
                                            // both bits set, which GetDWGStatus reports as 3.
                                            if (LockLayers.Contains(pro.Layer))
                                                Status |= DWGStatusTypes.HasTZPorxyInLockLayer;
                                            else
                                                Status |= DWGStatusTypes.HasTZPorxyInUnLockLayer;
                                        }
                                    }
                                }
                                else if (id.ObjectClass.DxfName == "INSERT")
                                {
                                    // A clipped block reference keeps its clip as a SPATIAL entry
                                    // in the ACAD_FILTER dictionary of its extension dictionary;
                                    // each level is checked before descending.
                                    using (BlockReference br = id.GetObject(OpenMode.ForRead) as BlockReference)
                                    {
                                        if (!br.ExtensionDictionary.IsNull)
                                        {
                                            using (DBDictionary orderDict = br.ExtensionDictionary.GetObject(OpenMode.ForRead) as DBDictionary)
                                            {
                                                if (orderDict.Contains("ACAD_FILTER"))
                                                {
                                                    using (DBDictionary fliterDict = orderDict.GetAt("ACAD_FILTER").GetObject(OpenMode.ForRead) as DBDictionary)
                                                    {
                                                        if (fliterDict.Contains("SPATIAL"))
                                                        {
                                                            using (DBObject dbObj = fliterDict.GetAt("SPATIAL").GetObject(OpenMode.ForRead))
                                                            {
                                                                // The filter object is read by copying it into a new
                                                                // SpatialFilter, which the finally block disposes.
                                                                SpatialFilter spFliter = new SpatialFilter();
                                                                try
                                                                {
                                                                    string handle = br.Handle.ToString();
                                                                    ClipBlockRefHandles += "|" + handle;
                                                                    spFliter.CopyFrom(dbObj);
                                                                    // Boundary points are 2D;
                                                                    // OriginalInverseBlockTransform and then the
                                                                    // reference's BlockTransform carry each point into
                                                                    // the space holding the reference, and Z is dropped.
                                                                    Matrix3d mt = spFliter.OriginalInverseBlockTransform;
                                                                    Point2dCollection pts = spFliter.Definition.GetPoints();
                                                                    int cnt = pts.Count;
                                                                    // Packed as x,y pairs: point i goes to slots 2i and
                                                                    // 2i+1, so a four-point boundary gives eight
                                                                    // numbers.
                                                                    double[] vertexList = new double[cnt * 2];
                                                                    for (int i = 0; i < cnt; i++)
                                                                    {
                                                                        Point3d pt = new Point3d(pts[i].X, pts[i].Y, 0);
                                                                        pt = pt.TransformBy(mt);
                                                                        pt = pt.TransformBy(br.BlockTransform);

                                                                        vertexList[i * 2] = pt.X;
                                                                        vertexList[i * 2 + 1] = pt.Y;
                                                                    }
                                                                    // Hashtable.Add throws on a duplicate key; a handle
                                                                    // occurs once in a database.
                                                                    ClipPoints.Add(handle, vertexList);
                                                                }
                                                                finally
                                                                {
                                                                    spFliter.Dispose();
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                ////以下是对候选对象的处理
                                else if ((id.ObjectClass.DxfName == "DIMENSION") || (id.ObjectClass.DxfName == "HATCH") || (id.ObjectClass.DxfName == "ACAD_TABLE"))
                                {
                                    Entity ent;
                                    // At most one of the three type tests below matches a given
                                    // entity; the finally disposes the entity whichever branch
                                    // ran.
                                    ent = id.GetObject(OpenMode.ForRead) as Entity;
                                    try
                                    {
                                        if (ent is Dimension)
                                        {
                                            Dimension dim = ent as Dimension;
                                            // Dimensions without a dimension block are left out of
                                            // both DimRelations and DimPoints.
                                            if (!dim.DimBlockId.IsNull)
                                            {
                                                string dimblockname;
                                                using (BlockTableRecord bl = dim.DimBlockId.GetObject(OpenMode.ForRead) as BlockTableRecord)
                                                {
                                                    dimblockname = bl.Name;
                                                }
                                                // Appends handle then block name, keeping
                                                // DimRelations in handle/name order.
                                                DimRelations = DimRelations + "|" + dim.Handle.ToString() + "|" + dimblockname;
                                                Point3d pt = dim.DimBlockPosition;
                                                DimPoints.Add(dim.Handle.ToString(), pt);
                                            }                                      
                                        }
                                        if (ent is Table)
                                        {
                                            Table tb = ent as Table;
                                            Point3d pt=tb.Position;
                                            // Tables are listed like dimensions, with the table's
                                            // Name in place of a block name and its Position as
                                            // the point.
                                            DimRelations=DimRelations +"|"+ tb.Handle.ToString()+"|"+tb.Name;
                                            DimPoints.Add(tb.Handle.ToString(), pt);
                                        }
                                        if (ent is Hatch)
                                        {
                                            Hatch hatch = ent as Hatch;
                                            string hatchHandle = hatch.Handle.ToString();
                                            List<double[]> loopList = new List<double[]>();
                                            // Each loop becomes an edge list, repeated edges are
                                            // removed, and a non-empty list is packed into a
                                            // double array; loops that give no edges are skipped.
                                            int loopCnt = hatch.NumberOfLoops;
                                            // One slot per loop of the hatch, filled from the
                                            // front as loops are kept.
                                            int[] loopType = new int[loopCnt];
                                            for (int i = 0; i < loopCnt; i++)
                                            {
                                                List<Edge> edgeList = new List<Edge>();
                                                // Polyline loops store vertices with bulges; each
                                                // vertex starts an edge ending at the next vertex,
                                                // and the last one closes back to vertex 0.
                                                if ((hatch.LoopTypeAt(i) & HatchLoopTypes.Polyline) != 0)
                                                {
                                                    HatchLoop hatchLoop = hatch.GetLoopAt(i);
                                                    int cnt = hatchLoop.Polyline.Count;
                                                    for (int j = 0; j < cnt; j++)
                                                    {
                                                        Edge edge=new Edge();
                                                        edge.EdgeType = "Edge";
                                                        double sx=hatchLoop.Polyline[j].Vertex.X;
                                                        double sy=hatchLoop.Polyline[j].Vertex.Y;
                                                        double ex,ey;
                                                        if (j != cnt - 1)
                                                        {
                                                            ex = hatchLoop.Polyline[j + 1].Vertex.X;
                                                            ey = hatchLoop.Polyline[j + 1].Vertex.Y;
                                                        }
                                                        else
                                                        {
                                                            ex = hatchLoop.Polyline[0].Vertex.X;
                                                            ey = hatchLoop.Polyline[0].Vertex.Y;
                                                        }
                                                        // The bulge is the tangent of a quarter of the arc's
                                                        // included angle, so 4·atan(bulge) is the signed
                                                        // sweep: bulge 1 gives π, which is 180 degrees, a
                                                        // half circle; bulge 0 gives a straight edge.
                                                        double Angle=toDegree(4 * System.Math.Atan(hatchLoop.Polyline[j].Bulge));                                            
                                                        edge.StartPoint = new Point2d(sx, sy);
                                                        edge.EndPoint = new Point2d(ex, ey);
                                                        edge.SweepAngle = Angle;
                                                        edge.Closed = false;
                                                        // Sweeps within 0.00001 degrees of zero stay
                                                        // straight; otherwise ex and ey are overwritten with
                                                        // the arc centre, after EndPoint has already been
                                                        // stored.
                                                        if (!Isequal(Angle, 0))
                                                        {
                                                            GetCircleCenter(sx, sy, ex, ey, Angle, out ex, out ey);
                                                            edge.EdgeType = "CircularArc";
                                                            edge.Center = new Point2d(ex, ey);
                                                        }
                                                        edgeList.Add(edge);
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // Other loops are read as 2D curves; if reading
                                                        // throws, the exception is swallowed and edges
                                                        // gathered so far are kept, so the loop may end
                                                        // empty and be skipped.
                                                        Curve2dCollection edges = hatch.GetLoopAt(i).Curves;                                            
                                                        for (int j = 0; j < edges.Count; j++)
                                                        {
                                                            Edge edge= GetedgeInfo(edges[j]);
                                                            edgeList.Add(edge);
                                                        }                                                    
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                
                                                // Removes repeated edges in place: edge n is dropped
                                                // when a later edge joins the same two points,
                                                // either reversed with both straight or in the same
                                                // direction with any types. Points match within
                                                // IsEqualDouble's tolerance. n advances only when
                                                // nothing was removed, because RemoveAt shifts the
                                                // next edge into slot n.
                                                for (int n=0;n<edgeList.Count-1;)
                                                {
                                                    Edge tempedge = edgeList[n];
                                                    bool isRm = false;
                                                    for (int j = n + 1; j < edgeList.Count; j++)
                                                    {
                                                        Edge tempedge1 = edgeList[j];
                                                        if ((tempedge.EdgeType == "Edge") && (tempedge1.EdgeType == "Edge") && (IsEqualDouble(tempedge.StartPoint.X, tempedge1.EndPoint.X) && IsEqualDouble(tempedge.StartPoint.Y, tempedge1.EndPoint.Y) && (IsEqualDouble(tempedge.EndPoint.X, tempedge1.StartPoint.X) && IsEqualDouble(tempedge.EndPoint.Y, tempedge1.StartPoint.Y)))
                                                            || (IsEqualDouble(tempedge.StartPoint.X, tempedge1.StartPoint.X) && IsEqualDouble(tempedge.StartPoint.Y, tempedge1.StartPoint.Y) && (IsEqualDouble(tempedge.EndPoint.X, tempedge1.EndPoint.X) && IsEqualDouble(tempedge.EndPoint.Y, tempedge1.EndPoint.Y))))
                                                        {
                                                            edgeList.RemoveAt(n);
                                                            isRm=true;
                                                            break;
                                                        }                                                    
                                                    }
                                                    if (isRm == false)
                                                        n++;
                                                }
                                                    
                                                int edgeCnt = edgeList.Count;
                                                if (edgeCnt > 0)
                                                {
                                                    // Five numbers per edge: start X and Y, then end X,
                                                    // end Y and 0 for a straight edge, or centre X,
                                                    // centre Y and signed sweep in degrees for an arc;
                                                    // two edges give ten numbers. An arc's end point is
                                                    // not stored.
                                                    double[] dataList = new double[edgeCnt * 5];
                                                    for (int j = 0; j < edgeCnt; j++)
                                                    {
                                                        Edge edge = edgeList[j];
                                                        int oIndex = j * 5;
                                                        if (edge.EdgeType == "Edge")
                                                        {
                                                            dataList[oIndex] = edge.StartPoint.X;
                                                            dataList[oIndex + 1] = edge.StartPoint.Y;
                                                            dataList[oIndex + 2] = edge.EndPoint.X;
                                                            dataList[oIndex + 3] = edge.EndPoint.Y;
                                                            dataList[oIndex + 4] = 0;
                                                        }
                                                        else
                                                        {
                                                            dataList[oIndex] = edge.StartPoint.X;
                                                            dataList[oIndex + 1] = edge.StartPoint.Y;
                                                            dataList[oIndex + 2] = edge.Center.X;
                                                            dataList[oIndex + 3] = edge.Center.Y;
                                                            dataList[oIndex + 4] = edge.SweepAngle;
                                                        }
                                                    }
                                                    loopList.Add(dataList);
                                                    // The type is written at this loop's index in
                                                    // loopList, not at i, so GetHatchLoopType(handle, k)
                                                    // matches GetHatchData(handle, k) even after skipped
                                                    // loops.
                                                    loopType[loopList.Count - 1] = (int)hatch.GetLoopAt(i).LoopType;
                                                }
                                            }

                                            // Hatches with no usable loop get no entry in any of
                                            // the three hatch collections.
                                            if (loopList.Count != 0)
                                            {
                                                this.Hatchs.Add(hatchHandle, loopList);
                                                HatchHoleInfos.Add(hatchHandle, loopType);
                                                Hatchhandles += "|" + hatchHandle;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        ent.Dispose();
                                    }

                                }
                            }
                            finally
                            {
                            }
                        }
                    }
                }
            }
            // Removes the leading separator added by the first append; an empty result stays
            // empty.
            DimRelations = DimRelations.TrimStart('|');
            Hatchhandles = Hatchhandles.TrimStart('|');
            ClipBlockRefHandles = ClipBlockRefHandles.TrimStart('|');
        } 

        /// <summary>
        /// Returns the value read by the last SetFileInfo; 0 before any call.
        /// </summary>
        public double GetAllScale()
        {
            return AllScale;
        }
        public int GetUnit()
        {
            return AllUnit;
        }
        /// <summary>
        /// Looks up the boxed Point3d by handle; a handle missing from DimPoints gives null, and
        /// unboxing null throws NullReferenceException.
        /// </summary>
        public double GetDimPointX(string handle)
        {
           return  ((Point3d)DimPoints[handle]).X;
        }
        public double GetDimPointY(string handle)
        {
            return ((Point3d)DimPoints[handle]).Y;
        }

        /// <summary>
        /// Handles and names alternate, so after splitting on '|' the even positions are handles
        /// usable with GetDimPointX and GetDimPointY.
        /// </summary>
        public string GetRelations()
        {
            return DimRelations;
        }

        /// <summary>
        /// Split on '|' to get the handles for GetHatchDataCnt, GetHatchData and GetHatchLoopType.
        /// </summary>
        public string GetHatchHandles()
        {
            return Hatchhandles;
       }

        /// <summary>
        /// Number of kept loops for the hatch, and 0 for an unknown handle instead of throwing;
        /// valid indices for GetHatchData run from 0 to count-1.
        /// </summary>
        public int GetHatchDataCnt(string HatchHandle)
        {
            if (Hatchs.Contains(HatchHandle))
            {
                return ((List<double[]>)Hatchs[HatchHandle]).Count;
            }
            else
                return 0;
        }

        /// <summary>
        /// Unlike GetHatchDataCnt, an unknown handle throws here, as does an index outside 0 to
        /// count-1.
        /// </summary>
        public double[] GetHatchData(string HatchHandle,int Index)
        {
            return ((List<double[]>)Hatchs[HatchHandle])[Index];
        }

        /// <summary>
        /// Loop type as the integer value of HatchLoopTypes for the loop at the same index as in
        /// GetHatchData.
        /// </summary>
        public int GetHatchLoopType(string HatchHandle, int Index)
        {
            return ((int[])HatchHoleInfos[HatchHandle])[Index];
        }

        /// <summary>
        /// Each handle in the '|'-joined list is a key for GetClipPtsDataByHandle.
        /// </summary>
        public string GetHasClipBlockRefHandles()
        { 
            return ClipBlockRefHandles;
        }
        /// <summary>
        /// Returns null for a handle that has no clip polygon.
        /// </summary>
        public double[] GetClipPtsDataByHandle(string BlockRefHandle)
        {
            return (double[])ClipPoints[BlockRefHandle];
        }

        /// <summary>
        /// True only when a matching proxy entity was found on a layer that was not locked; proxies
        /// only on locked layers show up in GetDWGStatus instead.
        /// </summary>
        public bool HasTZProxyEntity()
        {
            return !((Status & DWGStatusTypes.HasTZPorxyInUnLockLayer) == 0);
        }

        /// <summary>
        /// Raw flag value: 0 none, 1 proxies on unlocked layers, 2 proxies on locked layers, 3
        /// both.
        /// </summary>
        public int GetDWGStatus()
        {
            return (int)Status;
        }

        //其他的类方法
        private int FindNextEdge(BitArray IsTranArray, Curve2dCollection edges,Point2d EndPoint)
        {
            int cnt = IsTranArray.Count;
            int index=-1;
            for (int i = 0; i < cnt; i++)
            {
                if (IsTranArray[i])
                    continue;
                if ((IsEqualDouble(edges[i].StartPoint.X, EndPoint.X) && IsEqualDouble(edges[i].StartPoint.Y, EndPoint.Y)) || (IsEqualDouble(edges[i].EndPoint.X, EndPoint.X) && IsEqualDouble(edges[i].EndPoint.Y, EndPoint.Y)))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private int FindNotTranEdge(BitArray IsTranArray)
        {
            int cnt = IsTranArray.Count;
            int index = -1;
            for (int i = 0; i < cnt; i++)
            {
                if (IsTranArray[i]==false)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Endpoint comparison with a tolerance; the limit 0.001f is a float literal, so after
        /// widening to double it is slightly above 0.001.
        /// </summary>
        private bool IsEqualDouble(double double1,double double2)
        {
            double min=0.001f;
            if (System.Math.Abs(double1-double2)<=min) return true;
            return false;
        }
        /// <summary>
        /// Turns one hatch boundary curve into an Edge: circular arcs get their centre and a signed
        /// sweep in degrees, every other curve type is labelled a straight edge, and NURBS curves
        /// shrink to their first control point.
        /// </summary>
        private Edge GetedgeInfo(Curve2d pEdge)
        {
            Edge edge= new Edge(); 
            // Dispatch is by runtime type name, so only exactly CircularArc2d takes the arc path;
            // lines, elliptical arcs and NURBS curves all become "Edge".
            switch (pEdge.GetType().Name)
            {
                case "CircularArc2d":
                     CircularArc2d CircEdge=(CircularArc2d)pEdge;
                     edge.EdgeType="CircularArc";
                     edge.Center = new Point2d(CircEdge.Center.X, CircEdge.Center.Y);
                     // Sweep is end angle minus start angle in degrees; 0 to π/2 gives 90, and the
                     // clockwise case below turns that into -90.
                     edge.SweepAngle= (toDegree(CircEdge.EndAngle) - toDegree(CircEdge.StartAngle));
                     if (CircEdge.IsClockWise) {
                         edge.SweepAngle = -edge.SweepAngle;
                     }
                     break;
                  default:
                     edge.EdgeType="Edge";                         
                     break;
            }
            // A NURBS edge becomes a zero-length edge at its first control point and keeps Closed
            // false.
            if (pEdge.GetType().Name == "NurbCurve2d")
            {
                Point2d pt=((NurbCurve2d)pEdge).DefinitionData.ControlPoints[0];
                edge.StartPoint = new Point2d(pt.X,pt.Y);
                edge.EndPoint = new Point2d(pt.X, pt.Y);
            }
            else
            {
                // Other curves keep their real start and end points and their closed state.
                edge.StartPoint = new Point2d(pEdge.StartPoint.X, pEdge.StartPoint.Y);
                edge.EndPoint = new Point2d(pEdge.EndPoint.X, pEdge.EndPoint.Y);
                edge.Closed=pEdge.IsClosed();
            }
            return edge;
        }
        private double  GeRadius(double AX, double AY, double BX, double BY,double Angle)
        {

                double MidX = (AX + BX) / 2;
                double MidY = (AY + BY) / 2;
                double Long = System.Math.Sqrt((BX - AX) * (BX - AX) + (BY - AY) * (BY - AY));               
                double lentemp=System.Math.Sqrt((BY-AY)*(BY-AY)+(BX-AX)*(BX-AX));
                double w=(AY-BY)/lentemp;
                double  h = (BX - AX) / lentemp;
                double  X, Y;
                double len;                
                len=Long/2/System.Math.Tan(Angle/2*(System.Math.PI/180));          
                X = len * w + MidX;
                Y = len * h + MidY;                               
                return System.Math.Sqrt( (AX - X) * (AX - X)+(AY - Y) * (AY -Y));
        }

        /// <summary>
        /// Finds an arc centre from chord A→B and signed sweep Angle in degrees by stepping from
        /// the chord midpoint along the unit normal (w, h), left of A→B, by half the chord over
        /// tan(Angle/2). Example: A=(0,0), B=(2,0), Angle=90 gives midpoint (1,0), normal (0,1),
        /// distance 1/tan 45° = 1, centre (1,1). A negative angle puts the centre on the right;
        /// near 180 degrees the distance is about 0, giving the midpoint.
        /// </summary>
        private void GetCircleCenter(double AX, double AY, double BX, double BY, double Angle,out double CenterX, out double centerY)
        {

            double MidX = (AX + BX) / 2;
            double MidY = (AY + BY) / 2;
            double Long = System.Math.Sqrt((BX - AX) * (BX - AX) + (BY - AY) * (BY - AY));
            double lentemp = System.Math.Sqrt((BY - AY) * (BY - AY) + (BX - AX) * (BX - AX));
            // If A equals B, lentemp is 0, w and h become NaN, and so does the centre.
            double w = (AY - BY) / lentemp;
            double h = (BX - AX) / lentemp;
            double X, Y;
            double len;
            len = Long / 2 / System.Math.Tan(Angle / 2 * (System.Math.PI / 180));
            X = len * w + MidX;
            Y = len * h + MidY;
            CenterX = X;
            centerY = Y;
        }


        /// <summary>
        /// Radians to degrees; π gives 180.
        /// </summary>
        private double toDegree(double val)
        {
            return val * 180 / System.Math.PI;
        }

        /// <summary>
        /// Strict comparison within 0.00001, used to tell a zero bulge sweep from an arc.
        /// </summary>
        private bool Isequal(double A, double B)
        {
            double Temp = 0.00001;
            bool equal = false;

            if (System.Math.Abs(A - B) < Temp) equal = true;
            return equal;
        }
    
    }

    /// <summary>
    /// COM-visible contract of DimensionBlockRelation; SetFileInfo has to be called before the
    /// other members return data.
    /// </summary>
    [ComVisible(true)]
    [Guid("72C70164-B696-4453-9104-76A8EA356F87")]
    public interface DWGDimBlockRelationInf
    { 
         void SetFileInfo(string FilePath);
         double GetAllScale();
         int GetUnit();
         double GetDimPointX(string handle);
         double GetDimPointY(string handle);
         string GetRelations();
        string GetHatchHandles();
        int GetHatchDataCnt(string HatchHandle);
        double[] GetHatchData(string HatchHandle, int Index);
        int GetHatchLoopType(string HatchHandle, int Index);
        string GetHasClipBlockRefHandles();
        double[] GetClipPtsDataByHandle(string BlockRefHandle);
        bool HasTZProxyEntity();
        int GetDWGStatus();

    }
    //用于表示dwg文件的状态 是正常加密文件还是含有锁定图层中的天正图元
    public enum DWGStatusTypes
    {
        //以下三种状态需要进行处理
        None=0,
        /// <summary>
        /// Bit flags combined with |= in ReadDimBlockRelation; both can be set at once.
        /// </summary>
        HasTZPorxyInUnLockLayer=0x01, //在非锁定图层中有天正图元
        HasTZPorxyInLockLayer=0x02, //在锁定图层中中有天正图元
    }

    /// <summary>
    /// Working form of one hatch boundary edge, used only while a loop is built and then packed
    /// into five doubles.
    /// </summary>
    internal struct Edge
    {
        /// <summary>
        /// Either "Edge" for straight or collapsed edges or "CircularArc"; the packing step tests
        /// only for "Edge".
        /// </summary>
        public string EdgeType;
        public Point2d StartPoint;
        public Point2d EndPoint;
        public Point2d Center;
        /// <summary>
        /// Signed degrees; GetedgeInfo negates it for clockwise arcs, and straight edges leave it
        /// near 0.
        /// </summary>
        public double SweepAngle;
        /// <summary>
        /// Set from IsClosed only for curves other than NURBS; it is not written into the packed
        /// data.
        /// </summary>
        public bool Closed;
    }
}
