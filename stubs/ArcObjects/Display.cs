// Stand-in for ArcGIS's ArcObjects (ESRI.ArcGIS.Carto and ESRI.ArcGIS.Display annotation
// elements and symbols) and for the OLE stdole font interfaces: plain holders of what the caller
// sets.
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace stdole
{
    public interface IFontDisp
    {
    }

    public interface IFont
    {
        string Name { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        bool Underline { get; set; }
    }

    public class StdFontClass : IFontDisp, IFont
    {
        public string Name { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
    }
}

namespace ESRI.ArcGIS.Display
{
    public interface IColor
    {
    }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    public class RgbColorClass : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    public interface ITextSymbol
    {
        stdole.IFontDisp Font { get; set; }
        IColor Color { get; set; }
        double Angle { get; set; }
    }

    /// <summary>
    /// Only font, colour and angle are held; the ArcObjects text symbol also has size, alignment
    /// and other settings, which this stub lacks.
    /// </summary>
    public class TextSymbolClass : ITextSymbol
    {
        public stdole.IFontDisp Font { get; set; }
        public IColor Color { get; set; }
        public double Angle { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public interface IElement
    {
        IGeometry Geometry { get; set; }
    }

    public interface ITextElement
    {
        string Text { get; set; }
        ITextSymbol Symbol { get; set; }
    }

    public class TextElementClass : IElement, ITextElement
    {
        public IGeometry Geometry { get; set; }
        public string Text { get; set; }
        public ITextSymbol Symbol { get; set; }
    }

    /// <summary>
    /// Implemented by the stand-in's features and feature buffers.
    /// </summary>
    public interface IAnnotationFeature
    {
        IElement Annotation { get; set; }
    }
}
