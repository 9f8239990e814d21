/*
 * Represents a stakeout point held in memory, with a name, a code and a location, so it can be
 * drawn and queried like other shape objects. Identity rests on the name alone: both Equals
 * overloads and GetHashCode use only Name, so two points with the same name but different
 * locations are equal. Its bounds are a zero-size box at its location. Its visibility follows the
 * stakeout-point map option. Members tied to a document, a layer or a multi-attribute map return
 * null or an empty color.
 */
using System;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework.Data.SQLite;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class StakePoint : IGCPoint, IGCShapeObject, INLPointLocation, INLFormattableSmartString, IEquatable<IGCShapeObject>
    {
        private NLLocation m_location;
        /// <summary>
        /// This value is only stored and returned; nothing in this class reads it.
        /// </summary>
        private int m_loadTimePoint;

        /// <summary>
        /// Both start as empty strings, so ToString, the indexer and GetHashCode have a value
        /// before anything is assigned.
        /// </summary>
        public string m_name = "";
        public string m_code = "";

        public StakePoint()
        { 
        }

        #region IGCPoint Members

        public int LoadTimePoint
        {
            get
            {
                return m_loadTimePoint;
            }
            set
            {
                m_loadTimePoint = value;
            }
        }

        public bool Equals(IGCShapeObject other)
        {
            // Only another StakePoint can be equal, so a different point type with the same name
            // compares unequal.
            if (!(other is StakePoint))
            {
                return false;
            }

            return ((StakePoint)other).Name == Name;
        }

        public bool IsControlPoint()
        {
            return false;
        }

        public bool IsStakeoutPoint()
        {
            return true;
        }


        public  NLLocation Location
        {
            get
            {
                return m_location;
            }
            set
            {
                m_location = value;
            }
        }


        public bool IsVisible()
        {
            // Reads the shared map option at each call, so changing the option changes the
            // visibility of every stake point without touching any instance.
            return Brimeto.SCS900.Framework.WorkflowArgs.MapOptionArgs.ShowStakeoutPts.BoolValue;
        }


        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }


        public string Code
        {
            get
            {
                return m_code;
            }
            set
            {
                m_code = value;
            }
        }


        #endregion

        #region INLGeometry Members

        public NLBoundary Boundary
        {
            // Both corners are the point's own location, which gives a box with no extent.
            get { return new NLBoundary(m_location, m_location); }
        }

        

        #endregion

        #region IGCShapeObject Members

        public object this[ShapeAttribute attribute]
        {
            get
            {
                // Name maps to m_name and Description maps to m_code; any other attribute yields
                // null.
                if (attribute == PointAttributes.Name)
                {
                    return m_name;
                }
                else if (attribute == PointAttributes.Description)
                {
                    return m_code;
                }
                else
                {
                    return null;
                }
            }
        }

        public IShapeAttributeMap this[params ShapeAttribute[] atttributes]
        {
            get { return null; }
        }

        #endregion

        #region IGCShapeObject Members


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                // A null argument goes to the base object comparison, which returns false because
                // this instance is not null.
                return base.Equals(obj);
            }

            if(!(obj is StakePoint))
            {
                return false;
            }

            // Passes on to the name-based overload, so the typed and untyped comparisons always
            // agree.
            return Equals((IGCShapeObject)(obj as StakePoint));
        }

        public override int GetHashCode()
        {
            // Hashing by name matches Equals, so points that compare equal also produce equal hash
            // codes.
            return Name.GetHashCode();
        }

        #endregion

        #region IGCGADataObject Members

        public override string ToString()
        {
            return m_name;
        }

        #endregion

        #region IGCShapeObject Members


        public IGCShapeObjectDocument OwnerDocument
        {
            get { return null; }
        }

        public virtual IGCShapeLayer GetLayer()
        {
            return null;
        }

        public virtual System.Drawing.Color GetColor()
        {
            return System.Drawing.Color.Empty;
        }

        #endregion

        #region INLPointLocation Members

        public double DistanceFrom(NLLocation loc)
        {
            // Measures from this point's current Location using NLLocation.Inverse.
            return Location.Inverse(loc);
        }

        #endregion

        #region INLFormattableSmartString Members

        public NLSmartString ToSmartString()
        {
            // Wraps the name as fixed text.
            return NLSmartString.FromFixedText(ToString());
        }

        #endregion
    }
}
