/*
 * Wraps a string-to-string dictionary; the getter throws KeyNotFoundException for an unknown name,
 * so Contains should be checked first, while the setter adds or overwrites.
 */
using System.Collections.Generic;

namespace UpdateVCT
{
    /// <summary>
    /// 图层名映射：标准图层名 → 目标库中的要素类名
    /// </summary>
    public class NameMap
    {
        private IDictionary<string, string> m_DicNames = new Dictionary<string, string>();

        public bool Contains(string name)
        {
            return m_DicNames.ContainsKey(name);
        }

        public string this[string name]
        {
            get { return m_DicNames[name]; }
            set { m_DicNames[name] = value; }
        }
    }
}
