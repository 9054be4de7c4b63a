/*
 * Loads a layer template from an XML file into a dictionary keyed by standard layer name, each
 * entry holding an alias, a geometry type and an ordered field list. InitFromXML must run first;
 * until then every lookup returns false or an empty string. The four type checks go through
 * LayerType2String and match its exact, case-sensitive spelling.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace valralia.XMLConfig.StdLyr
{
    /// <summary>
    /// 标准图层结构，读自模板dbstructure.xml
    /// </summary>
    public class LayerStruct
    {
        /// <summary>
        /// 标准图层名 → 图层定义
        /// </summary>
        public IDictionary<string, StdLayer> m_DicStdLayers = new Dictionary<string, StdLayer>();

        /// <summary>
        /// 读取模板：每个Layer元素给出标准名、别名和几何类型，其Field元素按模板顺序给出字段
        /// </summary>
        public void InitFromXML(string xmlFile)
        {
            XmlDocument pDoc = new XmlDocument();
            pDoc.Load(xmlFile);
            // Clearing first makes a second call replace the earlier template instead of merging
            // with it.
            m_DicStdLayers.Clear();
            // GetElementsByTagName searches all descendants, so Layer elements count at any depth,
            // not only as children of the root.
            foreach (XmlElement pLayerNode in pDoc.DocumentElement.GetElementsByTagName("Layer"))
            {
                StdLayer pLayer = new StdLayer(pLayerNode.GetAttribute("AliasName"), pLayerNode.GetAttribute("Type"));
                foreach (XmlElement pFieldNode in pLayerNode.GetElementsByTagName("Field"))
                {
                    // GetAttribute gives an empty string, not null, for a missing attribute, so a
                    // field without Decimals stores "" and ToString leaves the decimals out.
                    pLayer.Fields.Add(new StdField(pFieldNode.GetAttribute("Name"), pFieldNode.GetAttribute("Type"), pFieldNode.GetAttribute("Width"), pFieldNode.GetAttribute("Decimals")));
                }
                // A standard name repeated in the file keeps its last definition, since the
                // indexer overwrites.
                m_DicStdLayers[pLayerNode.GetAttribute("Name")] = pLayer;
            }
        }

        /// <summary>
        /// 名称为标准图层的别名或标准名时返回true，并给出标准名和别名
        /// </summary>
        public bool IsStandardLayer(string name, ref string stdName, ref string aliasName)
        {
            // This is a linear scan, because a match may be on the key or on the alias; the first
            // match in enumeration order is reported.
            foreach (KeyValuePair<string, StdLayer> kv in m_DicStdLayers)
            {
                if (kv.Key == name || kv.Value.LayerAliasName == name)
                {
                    // The ref outputs change only on a match; on false they keep what the caller
                    // passed in.
                    stdName = kv.Key;
                    aliasName = kv.Value.LayerAliasName;
                    return true;
                }
            }
            return false;
        }

        public string GetLayerAliasName(string table)
        {
            // Looks up the standard name only, not the alias, and gives an empty string for an
            // unknown name.
            return m_DicStdLayers.ContainsKey(table) ? m_DicStdLayers[table].LayerAliasName : string.Empty;
        }

        /// <summary>
        /// "Point"、"Line"、"Polygon"或"Annotation"，非标准图层为空串
        /// </summary>
        public string LayerType2String(string table)
        {
            return m_DicStdLayers.ContainsKey(table) ? m_DicStdLayers[table].m_LayerType : string.Empty;
        }

        public bool IsPointLayer(string table)
        {
            return LayerType2String(table) == "Point";
        }

        public bool IsLineLayer(string table)
        {
            return LayerType2String(table) == "Line";
        }

        public bool IsPolygonLayer(string table)
        {
            return LayerType2String(table) == "Polygon";
        }

        public bool IsAnnotationLayer(string table)
        {
            return LayerType2String(table) == "Annotation";
        }
    }

    /// <summary>
    /// 标准图层：别名、几何类型和字段（模板顺序，BSM在前）
    /// </summary>
    public class StdLayer
    {
        public string LayerAliasName;
        internal string m_LayerType;
        public IList<StdField> Fields = new List<StdField>();

        public StdLayer(string aliasName, string layerType)
        {
            LayerAliasName = aliasName;
            m_LayerType = layerType;
        }
    }

    /// <summary>
    /// 标准字段：名称、类型（Int、Char、Float、Date）、宽度和小数位
    /// </summary>
    public class StdField
    {
        public string FieldName;
        private string m_FieldType;
        private string m_Width;
        private string m_Decimals;

        public StdField(string fieldName, string fieldType, string width, string decimals)
        {
            FieldName = fieldName;
            m_FieldType = fieldType;
            m_Width = width;
            m_Decimals = decimals;
        }

        /// <summary>
        /// VCT表结构中的字段行，如BSM,Int,10或TBMJ,Float,15,2
        /// </summary>
        public override string ToString()
        {
            // The width is appended even when empty, so a field with no Width attribute gives a
            // line such as NAME,Char, with a trailing comma.
            string sField = FieldName + "," + m_FieldType + "," + m_Width;
            if (m_Decimals.Length > 0)
            {
                sField = sField + "," + m_Decimals;
            }
            return sField;
        }
    }
}
