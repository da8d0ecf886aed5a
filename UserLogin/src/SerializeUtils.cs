/*
 * Converts objects to and from XML by reflection. Each non-null public property becomes a child
 * element named after the property, with its type name in a Type attribute and its ToString text
 * inside. Lists go under ObjectList/Object elements, while dictionaries go under
 * ObjectMap/KeyPairObject elements with Key and Value children. Reading creates each object with
 * its parameterless constructor and sets the properties whose names match child elements,
 * converting the text with Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace UserLogin
{
    public class SerializeUtils
    {
        public static string Serialize<BusinessObject>(List<BusinessObject> GenericList)
        {
            //创建XmlDocument实例

            XmlDocument xmlDoc = new XmlDocument();

            //XmlDocument写入根节点字符串

            xmlDoc.LoadXml("<ObjectList></ObjectList>");

            // A null item throws at GetType. Properties come from the runtime type, so a derived
            // object can write elements that the reader, which uses typeof(BusinessObject), will
            // not match.
            foreach (BusinessObject bo in GenericList)
            {

                //创建对象元素

                XmlElement EleObject = xmlDoc.CreateElement("Object");

                //获取实例可访问的属性

                PropertyInfo[] properties = bo.GetType().GetProperties();

                //遍历属性，并绑定到子节点

                foreach (PropertyInfo property in properties)
                {

                    //获取属性值

                    var value = property.GetValue(bo, null);



                    // Null properties are left out, so on reading they keep whatever the
                    // constructor set; PassWord = "p1" is written as <PassWord
                    // Type="String">p1</PassWord>.
                    if (value != null)
                    {

                        //创建元素，用属性名作为元素标签

                        XmlElement pEle = xmlDoc.CreateElement(property.Name);

                        //在节点中添加属性，写入属性类型

                        pEle.SetAttribute("Type", property.PropertyType.Name);

                        //在元素内写入值

                        pEle.InnerText = property.GetValue(bo, null).ToString();

                        //将属性元素添加到根元素的节点列表中
                        EleObject.AppendChild(pEle);


                    }


                }

                //将子根节点（对象）添加到根节点列表中

                xmlDoc.DocumentElement.AppendChild(EleObject);
            }


            return xmlDoc.InnerXml;

        }


        /// <summary>
        /// The ObjectList element must exist, or Item(0) is null and the loop throws.
        /// </summary>
        public static List<BusinessObject> DeserializeList<BusinessObject>(string XmlStr)
        {

            //创建返回列表

            List<BusinessObject> objList = new List<BusinessObject>();

            //创建XmlDocument实例

            XmlDocument xmlDoc = new XmlDocument();
            // Leaves external DTDs and entities unresolved while loading.
            xmlDoc.XmlResolver = null;

            //加载字符串到实例，让XmlDocument的结构等于XmlStr

            xmlDoc.LoadXml(XmlStr);

            //遍历所有对象节点

            foreach (XmlNode xmlNode in xmlDoc.GetElementsByTagName("ObjectList").Item(0).ChildNodes)
            {

                //反射创建实例，用于反射对象进行属性赋值

                BusinessObject fObj = Activator.CreateInstance<BusinessObject>();
                //获取当前对象所有属性

                PropertyInfo[] properties = typeof(BusinessObject).GetProperties();
                //循环获取属性够的子节点，通过子节点的名和属性名的比对，最终将获得的子节点的内容赋值给当前的属性

                foreach (XmlNode xmlNode1 in xmlNode.ChildNodes)
                {

                    string nodeName = xmlNode1.Name;

                    // Every child element must carry a Type attribute, otherwise the indexer
                    // yields null and this line throws.
                    string nodeType = xmlNode1.Attributes["Type"].Value;

                    string nodeValue = xmlNode1.InnerText;

                    foreach (PropertyInfo property in properties)
                    {

                        if (nodeName == property.Name)
                        {

                            // Converts to the property's type, with Nullable unwrapped, so for an
                            // int? property "5" becomes 5. Only IConvertible types such as
                            // strings, numbers, bool and DateTime convert. The current culture
                            // applies here and in ToString on the write side, so numbers and dates
                            // round-trip only under the same culture.
                            property.SetValue(fObj, Convert.ChangeType(nodeValue, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType), null);

                        }

                    }


                }

                // Elements with no matching property are skipped, and the object is added even
                // when none matched.
                objList.Add(fObj);

            }

            return objList;
        }



        public static string Serialize<BusinessObject>(Dictionary<string, BusinessObject> GenericList)
        {
            //创建XmlDocument实例

            XmlDocument xmlDoc = new XmlDocument();

            //XmlDocument写入根节点字符串

            xmlDoc.LoadXml("<ObjectMap></ObjectMap>");

            foreach (KeyValuePair<string, BusinessObject> kp in GenericList)
            {

                //创建键值对元素

                XmlElement keypairEle = xmlDoc.CreateElement("KeyPairObject");


                //添加Key
                string key = kp.Key;
                // The XML writer escapes the key text, so characters such as '<' or '&' come back
                // unchanged.
                XmlElement EleKey = xmlDoc.CreateElement("Key");
                EleKey.InnerText = key;
                keypairEle.AppendChild(EleKey);
                //添加Value元素
                XmlElement EleObject = xmlDoc.CreateElement("Value");

                // A null value throws at GetType below.
                BusinessObject bo = kp.Value;
                //获取实例可访问的属性

                PropertyInfo[] properties = bo.GetType().GetProperties();

                //遍历属性，并绑定到子节点

                foreach (PropertyInfo property in properties)
                {

                    //获取属性值

                    var value = property.GetValue(bo, null);



                    if (value != null)
                    {

                        //创建元素，用属性名作为元素标签

                        XmlElement pEle = xmlDoc.CreateElement(property.Name);

                        //在节点中添加属性，写入属性类型

                        pEle.SetAttribute("Type", property.PropertyType.Name);

                        //在元素内写入值

                        pEle.InnerText = property.GetValue(bo, null).ToString();

                        //将属性元素添加到根元素的节点列表中
                        EleObject.AppendChild(pEle);


                    }
                }
                // Key "c1#u1" with PassWord "p1" gives
                // <KeyPairObject><Key>c1#u1</Key><Value><PassWord
                // Type="String">p1</PassWord></Value></KeyPairObject>.
                keypairEle.AppendChild(EleObject);
                //将子根节点（对象）添加到根节点列表中

                xmlDoc.DocumentElement.AppendChild(keypairEle);
            }


            return xmlDoc.InnerXml;

        }
        public static Dictionary<string, BusinessObject> DeserializeDictionary<BusinessObject>(string XmlStr)
        {

            //创建返回字典

            Dictionary<string, BusinessObject> objList = new Dictionary<string, BusinessObject>();

            //创建XmlDocument实例

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            //加载字符串到实例，让XmlDocument的结构等于XmlStr

            xmlDoc.LoadXml(XmlStr);

            //遍历所有键值对节点

            foreach (XmlNode xmlNode in xmlDoc.GetElementsByTagName("ObjectMap").Item(0).ChildNodes)
            {
                // The child is found by name, so Key and Value may come in either order; a missing
                // Key or Value leads to a NullReferenceException.
                XmlNode keyNode = xmlNode.SelectSingleNode("Key");
                string key = keyNode.InnerText;

                //获取Value子节点
                XmlNode ValueNode = xmlNode.SelectSingleNode("Value");
                //反射创建实例，用于反射对象进行属性赋值
                BusinessObject fObj = Activator.CreateInstance<BusinessObject>();
                //获取当前对象所有属性

                PropertyInfo[] properties = typeof(BusinessObject).GetProperties();
                //循环获取属性够的子节点，通过子节点的名和属性名的比对，最终将获得的子节点的内容赋值给当前的属性

                //循环ValueNode属性赋值
                foreach (XmlNode xmlNode1 in ValueNode.ChildNodes)
                {

                    string nodeName = xmlNode1.Name;

                    string nodeType = xmlNode1.Attributes["Type"].Value;

                    string nodeValue = xmlNode1.InnerText;

                    foreach (PropertyInfo property in properties)
                    {

                        if (nodeName == property.Name)
                        {

                            property.SetValue(fObj, Convert.ChangeType(nodeValue, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType), null);

                        }
                    }
                }

                // Add throws ArgumentException on a duplicate key instead of keeping one of the
                // entries.
                objList.Add(key, fObj);

            }

            return objList;
        }


    }
}
