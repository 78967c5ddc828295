/*
 * Models weld seams between faces or edges of solids and stores them in an McStream. PairId keeps
 * the two subentity ids of a seam plus an index, and it compares the ids without regard to order.
 * Weld sorts its two entities into face and edge slots by WeldType and keeps the seam curve. It
 * also keeps a working interval on that curve, which SetStartPoint and SetEndPoint trim, and write
 * and read handle all of these in one fixed order. EditingState holds what is chosen while a seam
 * is being edited.
 */
using System;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Runtime;
using Mc3D = Pelvira.Mc3D;

namespace McKM.Tests
{
  /// <summary>
  /// Identifies a seam by two subentity ids and an index; two pairs are equal when the ids match in
  /// either order and the indexes agree.
  /// </summary>
  class PairId
  {
    internal McObjectId id1;
    internal McObjectId id2;

    /// <summary>The object (solid) whose face or edge is the first of the pair.</summary>
    public McObjectId SolidId1 { get { return id1.HostFeatureOrParentId; } }

    /// <summary>The object (solid) whose face or edge is the second of the pair.</summary>
    public McObjectId SolidId2 { get { return id2.HostFeatureOrParentId; } }

    /// <summary>
    /// Index compared by Equals; Weld.SetId and Weld.read keep it equal to the weld's id, and
    /// GetHashCode leaves it out, which still gives equal pairs equal hashes.
    /// </summary>
    int idx; 
    
    public void SetId( int idx ) { this.idx = idx; }

    public PairId( PairId otherPair )
    {
      id1 = otherPair.id1;
      id2 = otherPair.id2;
      idx = otherPair.idx;
    }

    /// <summary>
    /// Default pair with two new ids and index 0; Weld.ParentsId hands out one of these when a weld
    /// has no pair.
    /// </summary>
    public PairId()
    {
      id1 = new McObjectId();
      id2 = new McObjectId();
      idx = 0;
    }

    public PairId( McObjectId id1, McObjectId id2 )
    {
      this.id1 = id1;
      this.id2 = id2;
      idx = 0;
    }

    /// <summary>
    /// Unordered match: the pair (a, b) equals both (a, b) and (b, a), so a pair built face-first
    /// matches one built edge-first.
    /// </summary>
    public bool Equal( McObjectId id1, McObjectId id2 )
    {
      bool p11 = this.id1 == id1 && this.id2 == id2;
      bool p12 = this.id1 == id2 && this.id2 == id1;
      return p11 || p12;
    }

    /// <summary>
    /// Adding the two hashes gives the same value for swapped ids, which the unordered Equal needs
    /// for hash lookups.
    /// </summary>
    public override int GetHashCode()
    {
      return id1.GetHashCode() + id2.GetHashCode();
    }

    /// <summary>
    /// Any object that is not a PairId becomes null through the as cast and so compares unequal.
    /// </summary>
    public override bool Equals( Object otherPair )
    {
      return Equals( otherPair as PairId );
    }
    
    public bool Equals( PairId otherPair )
    {
      if( otherPair == null )
        return false;

      if(  !Equal( otherPair.id1, otherPair.id2 ) )
        return false;

      if( idx != otherPair.idx )
        return false;

      return true;
    }
  }

  class Weld:IMcStreamSerializable
  {
    /// <summary>
    /// Face and edge slots; Set fills two of the four by WeldType, and the others keep what they
    /// held, such as the empty geometries from the default constructor.
    /// </summary>
    EntityGeometry mSurfEnt1;
    EntityGeometry mSurfEnt2;
    EntityGeometry mCurvEnt1;
    EntityGeometry mCurvEnt2;
    WeldType mType;

    PairId parentsId;
    
    Curve3d mWeldGeom;

    int mId;

    public double mWidth;

    /// <summary>
    /// Working part of the curve, in curve parameters; WeldGeom, RefreshInterval and the
    /// constructors reset it to the full curve range, SetStartPoint and SetEndPoint trim it, and
    /// null stands for no curve.
    /// </summary>
    public Interval mTempInterval;

    /// <summary>The normals of the welded faces (zero for an edge or a face that is not plane), along which a view moves the seam off its faces.</summary>
    public Vector3d Surf1Normal { get; set; }

    public Vector3d Surf2Normal { get; set; }

    /// <summary>The id under which a view projects the seam.</summary>
    public McObjectId SegmentID { get; set; }

    /// <summary>The drawing order of the seam in a view (the nearer, the greater).</summary>
    public double ZOrder2D { get; set; }

    public Curve3d WeldGeom
    {
      get
      {
        return mWeldGeom;
      }
      set
      {
        mWeldGeom = value;
        // Assigning a curve resets the working interval to the curve's whole range as a new
        // Interval, so later trims act on the weld's own interval object.
        if( mWeldGeom != null )
        {
          Interval mwi = mWeldGeom.GetInterval();
          mTempInterval = new Interval( mwi );
        }
        else
          mTempInterval = null;
      }
    }

    public PairId ParentsId
    {
      get
      {
        // With no pair yet, a fresh empty PairId is returned and not stored, so changes to it do
        // not reach the weld.
        if( parentsId == null )
          return new PairId();
        else
          return parentsId;
      }
    }

    
    public WeldType Type { get { return mType; } }


    /// <summary>
    /// Keeps mId and the pair's index equal; parentsId must already exist through Set, the copy
    /// constructor or read.
    /// </summary>
    public void SetId( int id ) 
    { 
      mId = id;
      parentsId.SetId( id );
    }

    /// <summary>
    /// Records the pair in the order the entities are given, which is enough because PairId
    /// compares ids in either order; the new pair's index starts at 0 whatever id is passed.
    /// </summary>
    public void Set( WeldType type, EntityGeometry ent1, EntityGeometry ent2,  double width, int id = 0 )
    {
      mType = type;
      mId = id;
      mWidth = width;
      parentsId = new PairId( ent1.SubentId, ent2.SubentId );
      
      if( type == WeldType.CurveCurve)
      {
        mCurvEnt1 = ent1;
        mCurvEnt2 = ent2;
      }

      if( type == WeldType.SurfaceSurface)
      {
        mSurfEnt1 = ent1;
        mSurfEnt2 = ent2;
        // Only the second face's normal is taken here; Surf1Normal is taken for every type after
        // the branches.
        Surf2Normal = PlaneNormal( ent2 );
      }

      if( type == WeldType.CurveSurface )
      {
        // The entity whose subentity id is a face goes to the face slot, so callers may pass face
        // and edge in either order.
        if( ent1.SubentId.IsFace )
        {
          mSurfEnt1 = ent1;
          mCurvEnt1 = ent2;
        }
        else
        {
          mSurfEnt1 = ent2;
          mCurvEnt1 = ent1;
        }
      }
      // For CurveCurve this reads whatever mSurfEnt1 already holds, and PlaneNormal turns a null
      // or non-plane entity into a zero vector.
      Surf1Normal = PlaneNormal( mSurfEnt1 );
    }

    /// <summary>
    /// Returns the normal of the entity's plane, or a zero vector when the entity or its Plane is
    /// null.
    /// </summary>
    private static Vector3d PlaneNormal( EntityGeometry surface )
    {
      Plane3d plane = surface != null ? surface.Plane : null;
      return plane != null ? plane.Normal : new Vector3d();
    }

    /// <summary>
    /// For CurveSurface the face always comes first and the edge second, whatever order Set was
    /// given.
    /// </summary>
    public void GetEntities( out EntityGeometry ent1, out EntityGeometry ent2 )
    {
      if( mType == WeldType.CurveCurve )
      {
        ent1 = mCurvEnt1;
        ent2 = mCurvEnt2;
      }
      else
        if( mType == WeldType.SurfaceSurface )
        {
          ent1 = mSurfEnt1;
          ent2 = mSurfEnt2;
        }
        else
        {
          ent1 = mSurfEnt1;
          ent2 = mCurvEnt1;
        }  
    }

    
    /// <summary>
    /// Moves the start of the working interval to the curve point closest to the line, clamped
    /// between the curve's start and maxparam; needs mTempInterval to be set whenever the curve is.
    /// </summary>
    public void SetStartPoint( Line3d line )
    {
      if( mWeldGeom == null )
        return;

      Point3d pweldgeom;
      mWeldGeom.ClosestPointTo(line, out pweldgeom);

      Interval mwi = mWeldGeom.GetInterval();

      double ParamDoc = WeldGeom.ParamOf( pweldgeom, Mc3D.Service.Tol3d );

      // maxparam lies mWidth * 2 along the curve from the current Upper bound; a pick at or past
      // it stops there.
      double maxparam = mWeldGeom.ParamAtLength( mTempInterval.Upper, mWidth * 2, false );

      // The maxparam test comes first, so it wins over the curve-start test when both hold.
      if( ParamDoc >= maxparam )
        mTempInterval.Lower = maxparam;
      else
        if( ParamDoc <= mwi.Lower )
          mTempInterval.Lower =  mwi.Lower;
        else
          mTempInterval.Lower = ParamDoc;
    }

    /// <summary>
    /// Mirror of SetStartPoint for the end: the new Upper is clamped between minparam, mWidth * 2
    /// along the curve from Lower, and the curve's end.
    /// </summary>
    public void SetEndPoint( Line3d line )
    {
      if( mWeldGeom == null )
        return;

      Point3d pweldgeom;
      mWeldGeom.ClosestPointTo( line, out pweldgeom );

      Interval mwi = mWeldGeom.GetInterval();

      double ParamDoc = WeldGeom.ParamOf( pweldgeom, Mc3D.Service.Tol3d );

      double minparam = mWeldGeom.ParamAtLength( mTempInterval.Lower, mWidth * 2 );
      // With parameters equal to arc length on [0, 10], Lower 2 and width 1 give minparam 4, so a
      // pick at 3 sets Upper to 4 and a pick at 7 sets it to 7.
      if( ParamDoc <= minparam )
        mTempInterval.Upper = minparam;
      else
        if( ParamDoc >= mwi.Upper )
          mTempInterval.Upper = mwi.Upper;
        else
          mTempInterval.Upper = ParamDoc;
    }

    /// <summary>
    /// Restores the full curve range; needs a curve, since GetInterval is called on mWeldGeom
    /// directly.
    /// </summary>
    public void RefreshInterval()
    {
      mTempInterval = new Interval( mWeldGeom.GetInterval() );
    }

    /// <summary>
    /// Fills the four slots with empty geometries so write can read a SubentId from each; parentsId
    /// stays null until Set or read.
    /// </summary>
    public Weld()
    {
      mSurfEnt1 = new EntityGeometry();
      mSurfEnt2 = new EntityGeometry();
      mCurvEnt2 = new EntityGeometry();
      mCurvEnt1 = new EntityGeometry();
      parentsId = null;
    }
    /// <summary>
    /// The curve goes into the field directly, bypassing the WeldGeom setter, so the interval is
    /// built here; geom must not be null.
    /// </summary>
    public Weld( WeldType type, EntityGeometry ent1, EntityGeometry ent2, Curve3d geom, double weldWidth, int idx)
    {
      this.Set( type, ent1, ent2, weldWidth, idx );
      mWeldGeom = geom;

      Interval mwi = geom.GetInterval();

      mTempInterval = new Interval( mwi );

      this.mWidth = weldWidth;
    }

    public Weld( Weld otherWeld )
    {
      mType = otherWeld.mType;
      mCurvEnt1 = otherWeld.mCurvEnt1;
      mCurvEnt2 = otherWeld.mCurvEnt2;
      mSurfEnt1 = otherWeld.mSurfEnt1;
      mSurfEnt2 = otherWeld.mSurfEnt2;
      mId = otherWeld.mId;
      mWidth = otherWeld.mWidth;

      // The curve is shared with the source weld; the interval is the copy's own, so trimming the
      // copy leaves the original as it was.
      mTempInterval = otherWeld.mTempInterval != null ? new Interval( otherWeld.mTempInterval ) : null;

      mWeldGeom = otherWeld.mWeldGeom;
      // The copy gets its own PairId, so SetId on the copy leaves the source's index unchanged.
      parentsId = new PairId( otherWeld.parentsId );
      Surf1Normal = otherWeld.Surf1Normal;
      Surf2Normal = otherWeld.Surf2Normal;
    }


    /// <summary>
    /// Matches welds by type and parent subentities, ignoring mId. Two faces or two edges may come
    /// in either order, while a CurveSurface weld needs the same face and edge in their slots and a
    /// matching width.
    /// </summary>
    public bool Equal( Weld otherWeld )
    {
      if( mType != otherWeld.mType )
        return false;

      const double kEps = 1e-10;
      switch ( mType )
      {
        case WeldType.SurfaceSurface:
          if( mSurfEnt1.SubentId != otherWeld.mSurfEnt1.SubentId &&
                mSurfEnt2.SubentId != otherWeld.mSurfEnt1.SubentId )
            return false;

          if( mSurfEnt2.SubentId != otherWeld.mSurfEnt2.SubentId &&
                mSurfEnt1.SubentId != otherWeld.mSurfEnt2.SubentId )
            return false;

          return true;

        case WeldType.CurveCurve:

          if( mCurvEnt1.SubentId != otherWeld.mCurvEnt1.SubentId &&
                mCurvEnt2.SubentId != otherWeld.mCurvEnt1.SubentId )
            return false;

          if( mCurvEnt2.SubentId != otherWeld.mCurvEnt2.SubentId &&
                mCurvEnt1.SubentId != otherWeld.mCurvEnt2.SubentId )
            return false;

          return true;

        case WeldType.CurveSurface:
          if( mCurvEnt1.SubentId != otherWeld.mCurvEnt1.SubentId )
            return false;

          if( mSurfEnt1.SubentId != otherWeld.mSurfEnt1.SubentId )
            return false;

          break;
      }

      // Relative width test: widths 5 and 5.0000000001 differ by 1e-10, which is under 10 * kEps =
      // 1e-9, so they count as equal.
      if( Math.Abs( mWidth - otherWeld.mWidth) > Math.Abs( mWidth + otherWeld.mWidth )* kEps )
        return false;
          
      return true;
    }

    /// <summary>
    /// Unlike Equal, this also needs the same mId and leaves width out; the subentity tests are the
    /// same, checked from this weld's side.
    /// </summary>
    public bool Equals(Weld otherWeld)
    {
      if(otherWeld == null || this == null)
        return false;

      if(otherWeld == null )
        return false;

      if( mType != otherWeld.mType )
        return false;

      if( mId != otherWeld.mId )
        return false;

      switch( mType )
      {
        case WeldType.SurfaceSurface:
          if( mSurfEnt1.SubentId != otherWeld.mSurfEnt1.SubentId &&
                mSurfEnt1.SubentId != otherWeld.mSurfEnt2.SubentId )
            return false;

          if( mSurfEnt2.SubentId != otherWeld.mSurfEnt1.SubentId &&
                mSurfEnt2.SubentId != otherWeld.mSurfEnt2.SubentId )
            return false;

          return true;

        case WeldType.CurveCurve:

          if( mCurvEnt1.SubentId != otherWeld.mCurvEnt1.SubentId &&
                mCurvEnt1.SubentId != otherWeld.mCurvEnt2.SubentId )
            return false;

          if( mCurvEnt2.SubentId != otherWeld.mCurvEnt1.SubentId &&
                mCurvEnt2.SubentId != otherWeld.mCurvEnt2.SubentId )
            return false;

          return true;

        case WeldType.CurveSurface:
          if( mCurvEnt1.SubentId != otherWeld.mCurvEnt1.SubentId )
            return false;

          if( mSurfEnt1.SubentId != otherWeld.mSurfEnt1.SubentId )
            return false;

          return true;
      }
      return true;
    }

    /// <summary>
    /// Writes version 1.0, curve, width, type, id, interval bounds, then the subentity ids of all
    /// four slots; read takes them back in exactly this order.
    /// </summary>
    public hresult write( McStream S )
    {
      S.PutVersion( 1, 0 );
      S.PutGeomEnt( mWeldGeom );
      S.PutDouble( mWidth );
      S.PutInt( (int)mType );
      S.PutInt( mId );

      // A missing interval is written as Lower 1.0 and Upper 0.0, and read turns any Lower above
      // Upper back into null.
      if( mTempInterval == null )
      {
        S.PutDouble( 1.0 );
        S.PutDouble( 0.0 );
      }
      else
      {
        S.PutDouble( mTempInterval.Lower );
        S.PutDouble( mTempInterval.Upper );
      }

      S.PutId( mSurfEnt1.SubentId );
      S.PutId( mSurfEnt2.SubentId );
      S.PutId( mCurvEnt1.SubentId );
      S.PutId( mCurvEnt2.SubentId );

      S.WriteVersionBlockEnd();

      return hresult.s_Ok;
    }

    /// <summary>
    /// Rebuilds the weld from write's layout; a major version other than 1 fails, and a missing
    /// value returns e_InvalidArg with the fields read so far already replaced.
    /// </summary>
    public hresult read( McStream S )
    {
      short majorVersion, minorVersion;

      if( !S.GetVersion( out majorVersion, out minorVersion ) )
        return hresult.e_Fail;

      if( majorVersion != 1 )
        return hresult.e_Fail;

      EntityGeometry savedGeom = null;

      if( !S.GetGeomEnt( ref savedGeom ) )
        return hresult.e_InvalidArg;

      mWeldGeom = savedGeom.AsCurve() as NurbCurve3d;

      if( !S.GetDouble( out mWidth ) )
        return hresult.e_InvalidArg;

      if( !S.GetInt( out int type ) )
        return hresult.e_InvalidArg;

      mType = (WeldType)type;

      if( !S.GetInt( out mId ) )
        return hresult.e_InvalidArg;

      double Lower, Upper;
      if( !S.GetDouble( out Lower ) )
        return hresult.e_InvalidArg;

      if( !S.GetDouble( out Upper ) )
        return hresult.e_InvalidArg;

      // Inverted bounds, as write stores for a missing interval, give a null interval.
      if( Lower > Upper ) 
        mTempInterval = null;
      else 
        mTempInterval = new Interval( Lower, Upper );

      McObjectId id = new McObjectId();
      if( !S.GetId( ref id ) )
        return hresult.e_InvalidArg;

      McObjectId surfId1 = id;
      // Each slot's geometry is looked up again from its stored id through
      // Mc3D.Service.GetFEVGeometry.
      mSurfEnt1 = Mc3D.Service.GetFEVGeometry( id );

      if( !S.GetId( ref id ) )
        return hresult.e_InvalidArg;

      McObjectId surfId2 = id;
      mSurfEnt2 = Mc3D.Service.GetFEVGeometry( id );

      if( !S.GetId( ref id ) )
        return hresult.e_InvalidArg;

      McObjectId curvId1 = id;
      mCurvEnt1 = Mc3D.Service.GetFEVGeometry( id );


      if( !S.GetId( ref id ) )
        return hresult.e_InvalidArg;

      // id now holds the fourth stored value, the second edge's id, which the CurveCurve pair
      // below uses.
      mCurvEnt2 = Mc3D.Service.GetFEVGeometry( id );

      // The pair of the weld, as Set makes it: both faces, both edges, or the face and the edge.
      if( mType == WeldType.SurfaceSurface )
        parentsId = new PairId( surfId1, surfId2 );
      else if( mType == WeldType.CurveCurve )
        parentsId = new PairId( curvId1, id );
      else
        parentsId = new PairId( surfId1, curvId1 );
      // The pair index follows mId, as SetId does.
      parentsId.SetId( mId );

      if( !S.ReadVersionBlockEnd() )
        return hresult.e_InvalidArg;

      // Normals are recomputed from the fetched geometry, with the second one only for two faces,
      // as Set does.
      Surf1Normal = PlaneNormal( mSurfEnt1 );
      if( mType == WeldType.SurfaceSurface )
        Surf2Normal = PlaneNormal( mSurfEnt2 );

      return hresult.s_Ok;
    }

    public bool SupportMcStreamSerialization()
    {
      return true;
    }
  }


  /// <summary>
  /// State of an interactive seam edit: whether a seam is still being chosen, the chosen and the
  /// deleted seam, and a fixed parameter with a from-start flag.
  /// </summary>
  class EditingState
  {
    Weld chooseWeld;

    public bool chosing = true;

    public bool fromStart = false;

    public double fixParam;

    public Weld mDeletedWeld;

    public Weld ChooseWeld
    {
      get 
      {
        // With no seam chosen, a new default Weld is returned on each call and not stored.
        if( chooseWeld == null )
          return new Weld(); 
        else
          return chooseWeld;
      }
      set { chooseWeld = value; }
    }
  }
}
