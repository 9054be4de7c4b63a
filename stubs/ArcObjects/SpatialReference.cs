// Stand-in for ArcGIS's ArcObjects spatial references (ESRI.ArcGIS.Geometry): the Xian 1980
// systems that UpdateVCT names, known by their codes. Nothing is projected.
using System;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// The Xian 1980 Gauss-Kruger systems: 6-degree zones 13-23 with zone numbers, then the same
    /// zones by central meridian; 3-degree zones 25-45 with zone numbers, then by meridian.
    /// </summary>
    public enum esriSRProjCS4Type
    {
        esriSRProjCS_Xian1980_GK_Zone_13 = 2327,
        esriSRProjCS_Xian1980_GK_Zone_14 = 2328,
        esriSRProjCS_Xian1980_GK_Zone_15 = 2329,
        esriSRProjCS_Xian1980_GK_Zone_16 = 2330,
        esriSRProjCS_Xian1980_GK_Zone_17 = 2331,
        esriSRProjCS_Xian1980_GK_Zone_18 = 2332,
        esriSRProjCS_Xian1980_GK_Zone_19 = 2333,
        esriSRProjCS_Xian1980_GK_Zone_20 = 2334,
        esriSRProjCS_Xian1980_GK_Zone_21 = 2335,
        esriSRProjCS_Xian1980_GK_Zone_22 = 2336,
        esriSRProjCS_Xian1980_GK_Zone_23 = 2337,
        esriSRProjCS_Xian1980_GK_CM_75E = 2338,
        esriSRProjCS_Xian1980_GK_CM_81E = 2339,
        esriSRProjCS_Xian1980_GK_CM_87E = 2340,
        esriSRProjCS_Xian1980_GK_CM_93E = 2341,
        esriSRProjCS_Xian1980_GK_CM_99E = 2342,
        esriSRProjCS_Xian1980_GK_CM_105E = 2343,
        esriSRProjCS_Xian1980_GK_CM_111E = 2344,
        esriSRProjCS_Xian1980_GK_CM_117E = 2345,
        esriSRProjCS_Xian1980_GK_CM_123E = 2346,
        esriSRProjCS_Xian1980_GK_CM_129E = 2347,
        esriSRProjCS_Xian1980_GK_CM_135E = 2348,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_25 = 2349,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_26 = 2350,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_27 = 2351,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_28 = 2352,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_29 = 2353,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_30 = 2354,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_31 = 2355,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_32 = 2356,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_33 = 2357,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_34 = 2358,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_35 = 2359,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_36 = 2360,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_37 = 2361,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_38 = 2362,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_39 = 2363,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_40 = 2364,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_41 = 2365,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_42 = 2366,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_43 = 2367,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_44 = 2368,
        esriSRProjCS_Xian1980_3_Degree_GK_Zone_45 = 2369,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_75E = 2370,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_78E = 2371,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_81E = 2372,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_84E = 2373,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_87E = 2374,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_90E = 2375,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_93E = 2376,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_96E = 2377,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_99E = 2378,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_102E = 2379,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_105E = 2380,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_108E = 2381,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_111E = 2382,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_114E = 2383,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_117E = 2384,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_120E = 2385,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_123E = 2386,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_126E = 2387,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_129E = 2388,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_132E = 2389,
        esriSRProjCS_Xian1980_3_Degree_GK_CM_135E = 2390
    }

    public enum esriSRGeoCSType
    {
        esriSRGeoCS_Xian1980 = 4610
    }

    public interface ISpatialReference
    {
        int FactoryCode { get; }
    }

    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        double get_CentralMeridian(bool inDegrees);
    }

    public interface IGeographicCoordinateSystem : ISpatialReference
    {
    }

    public interface IUnknownCoordinateSystem : ISpatialReference
    {
    }

    public interface IControlPrecision2
    {
        bool IsHighPrecision { get; set; }
    }

    public interface ISpatialReferenceResolution
    {
        void set_XYResolution(bool inStandardUnits, double xyResolution);
    }

    public interface ISpatialReferenceTolerance
    {
        double XYTolerance { get; set; }
    }

    public interface ISpatialReferenceFactory
    {
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int code);
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int code);
    }

    public class SpatialReferenceEnvironment : ISpatialReferenceFactory
    {
        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int code)
        {
            // Only the Xian 1980 codes of esriSRProjCS4Type are accepted here, and any other code
            // throws ArgumentException. The ArcObjects factory also creates many other projected
            // systems.
            if (!Enum.IsDefined(typeof(esriSRProjCS4Type), code))
            {
                throw new ArgumentException("Unknown projected coordinate system: " + code);
            }
            return new ProjectedCoordinateSystemClass(code);
        }

        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int code)
        {
            // Only code 4610 is accepted here, whereas the ArcObjects factory knows many
            // geographic systems.
            if (!Enum.IsDefined(typeof(esriSRGeoCSType), code))
            {
                throw new ArgumentException("Unknown geographic coordinate system: " + code);
            }
            return new GeographicCoordinateSystemClass(code);
        }
    }

    /// <summary>
    /// What every kind of spatial reference holds: its code, precision, resolution and tolerance.
    /// </summary>
    public abstract class SpatialReferenceBase : ISpatialReference, IControlPrecision2, ISpatialReferenceResolution, ISpatialReferenceTolerance
    {
        private double m_XYResolution;

        protected SpatialReferenceBase(int code)
        {
            FactoryCode = code;
        }

        public int FactoryCode { get; private set; }
        public bool IsHighPrecision { get; set; }
        public double XYTolerance { get; set; }

        public void set_XYResolution(bool inStandardUnits, double xyResolution)
        {
            // inStandardUnits is ignored here, and the value is only stored. Nothing in this stub
            // snaps coordinates to the resolution as ArcObjects does.
            m_XYResolution = xyResolution;
        }
    }

    public class ProjectedCoordinateSystemClass : SpatialReferenceBase, IProjectedCoordinateSystem
    {
        public ProjectedCoordinateSystemClass(int code) : base(code)
        {
        }

        /// <summary>
        /// Worked out from the code: 2327-2337 and 2338-2348 are the 6-degree zones 13-23 (meridian
        /// 75 + 6k), 2349-2369 and 2370-2390 the 3-degree zones 25-45 (meridian 75 + 3k), k counted
        /// from the first code of each run.
        /// </summary>
        public double get_CentralMeridian(bool inDegrees)
        {
            double dMeridian;
            // The meridian is worked out from the code, whereas ArcObjects reads it from the
            // projection's parameters. For example, 2363 gives 75 + 3 × (2363 − 2349) = 117.
            if (FactoryCode <= 2337)
            {
                dMeridian = 75 + 6 * (FactoryCode - 2327);
            }
            else if (FactoryCode <= 2348)
            {
                dMeridian = 75 + 6 * (FactoryCode - 2338);
            }
            else if (FactoryCode <= 2369)
            {
                dMeridian = 75 + 3 * (FactoryCode - 2349);
            }
            else
            {
                dMeridian = 75 + 3 * (FactoryCode - 2370);
            }
            return inDegrees ? dMeridian : dMeridian * Math.PI / 180;
        }
    }

    public class GeographicCoordinateSystemClass : SpatialReferenceBase, IGeographicCoordinateSystem
    {
        public GeographicCoordinateSystemClass(int code) : base(code)
        {
        }
    }

    public class UnknownCoordinateSystem : SpatialReferenceBase, IUnknownCoordinateSystem
    {
        public UnknownCoordinateSystem() : base(0)
        {
        }
    }
}
