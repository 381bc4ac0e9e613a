/*
 * Plain data holders describing one XML element to be built: its name, inner text, optional
 * namespace prefix and an array of attributes, each attribute being a name/value pair. Neither
 * class has logic. Constructors only store their arguments, and every field is also exposed
 * through a read/write property, so an element can be described in one constructor call or filled
 * in afterwards.
 */
namespace BELLETO.Model.Common
{
    /// <summary>
    /// 用于生产创建xml节点的参数
    /// </summary>
    public sealed class XmlParameter
    {
        /// <summary>
        /// XML节点名
        /// </summary>
        private string name;
        /// <summary>
        /// XML节点值
        /// </summary>
        private string innerText;
        /// <summary>
        /// XML节点命名空间前缀
        /// </summary>
        private string namespaceOfPrefix;
        /// <summary>
        /// XML节点属性集合
        /// </summary>
        private AttributeParameter[] attributes;
        /// <summary>
        /// XML参数
        /// </summary>
        public XmlParameter()
        {
            // Every field starts null with this constructor, including Name and Attributes; the
            // explicit prefix assignment matches the default.
            namespaceOfPrefix = null;
        }

        /// <summary>
        /// XML参数
        /// </summary>
        /// <param name="name">XML节点名</param>
        /// <param name="attParas">XML节点属性集合</param>
        public XmlParameter(string name, params AttributeParameter[] attParas)
        {
            this.name = name;
            namespaceOfPrefix = null;
            // With no attributes passed, params gives an empty array rather than null; Attributes
            // is null only if a caller passes null explicitly.
            this.attributes = attParas;
        }
        /// <summary>
        /// XML参数
        /// </summary>
        /// <param name="name">XML节点名</param>
        /// <param name="innerText">XML节点值</param>
        /// <param name="attParas">XML节点属性集合</param>
        public XmlParameter(string name, string innerText, params AttributeParameter[] attParas)
        {
            // A second string argument binds here as inner text, because a string can't convert to
            // AttributeParameter: new XmlParameter("a", "b") gives Name a and InnerText b.
            this.name = name;
            this.innerText = innerText;
            namespaceOfPrefix = null;
            this.attributes = attParas;
        }
        /// <summary>
        /// XML参数
        /// </summary>
        /// <param name="name">XML节点名</param>
        /// <param name="innerText">XML节点值</param>
        /// <param name="namespaceOfPrefix">XML节点命名空间前缀</param>
        /// <param name="attParas">XML节点属性集合</param>
        public XmlParameter(string name, string innerText, string namespaceOfPrefix, params AttributeParameter[] attParas)
        {
            // A third string picks this overload, so new XmlParameter("a", "b", "c") sets prefix c
            // and an empty attribute array.
            this.name = name;
            this.innerText = innerText;
            this.namespaceOfPrefix = namespaceOfPrefix;
            this.attributes = attParas;
        }

        /// <summary>
        /// XML节点名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// XML节点值
        /// </summary>
        public string InnerText
        {
            get { return innerText; }
            set { innerText = value; }
        }

        /// <summary>
        /// XML节点命名空间前缀
        /// </summary>
        public string NamespaceOfPrefix
        {
            get { return namespaceOfPrefix; }
            set { namespaceOfPrefix = value; }
        }

        /// <summary>
        /// XML节点属性集合
        /// </summary>
        public AttributeParameter[] Attributes
        {
            // Returns the stored array itself, so changes made to its elements through this getter
            // alter this parameter.
            get { return attributes; }
            set { attributes = value; }
        }
    }

    /// <summary>
    /// 表示一个XML节点属性
    /// </summary>
    public sealed class AttributeParameter
    {
        /// <summary>
        /// XML节点的属性名
        /// </summary>
        private string name;
        /// <summary>
        /// XML节点的属性值
        /// </summary>
        private string value;

        /// <summary>
        /// XML节点的属性
        /// </summary>
        public AttributeParameter()
        {
        }

        /// <summary>
        /// XML节点的属性
        /// </summary>
        /// <param name="attributeName">XML节点的属性名</param>
        /// <param name="attributeValue">XML节点的属性值</param>
        public AttributeParameter(string attributeName, string attributeValue)
        {
            this.name = attributeName;
            this.value = attributeValue;
        }

        /// <summary>
        /// 设置获取XML节点的属性名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 设置获取XML节点的属性值
        /// </summary>
        public string Value
        {
            get { return value; }
            // this. is required because inside a setter value names the incoming argument and
            // hides the field; the getter has no such parameter, so there value is the field.
            set { this.value = value; }
        }
    }

}
