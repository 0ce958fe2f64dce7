using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ThirdPartyTools
{
    public static class EnumTool //給windows form下拉選單用的
    {
        /// <summary>
        /// 搜尋Enum位置
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetEnumIndex(System.Enum value)
        {
            // This gives the position in GetValues order, which is sorted by unsigned value, not
            // by declaration order. A value that is not defined gives -1.
            return Array.IndexOf(System.Enum.GetValues(value.GetType()), value);
        }

        /// <summary>
        /// 將string的"0010100"轉換為int（20)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static int BitToInt(string input)
        {
            // Null or empty input counts as 0.
            if (string.IsNullOrEmpty(input)) input = "0";
            input = input.ToUpper();
            // Every 'B' is removed, so a prefix like "0b101" becomes "0101", which is 5.
            if (input.Contains("B")) input = input.Replace("B", "");

            // Base-2 parsing of up to 32 digits. For example, "0010100" gives 20. Any other
            // character throws FormatException.
            return Convert.ToInt32(input, 2);
        }

        /// <summary>
        /// 獲取列舉值Description
        /// </summary>
        /// <param name="value">列舉值</param>
        /// <returns>列舉值Description</returns>
        public static string GetEnumDescription(this Enum value)
        {
            // The field is looked up by name, so a combined flags value or an undefined value
            // has no field and gives its ToString().
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (fi == null) ? new DescriptionAttribute[0] : (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }
        /// <summary>
        /// 獲取列舉值Description (同 GetEnumDescription)
        /// </summary>
        /// <param name="value">列舉值</param>
        /// <returns>列舉值Description</returns>
        public static string Desc(this Enum value)
        {
            return GetEnumDescription(value);
        }

        /// <summary>
        /// 獲取列舉值Description，依 separator 分開
        /// </summary>
        /// <param name="value">列舉值</param>
        /// <param name="separator">分隔字元</param>
        /// <returns></returns>
        public static string[] DescArr(this Enum value, char separator)
        {
            return GetEnumDescription(value).Split(separator);
        }

        /// <summary>
        /// 獲取列舉值Description轉為二進位,依ReturnType的型態回傳int、bool或字串
        /// </summary>
        /// <param name="value">列舉值</param>
        /// <returns></returns>
        public static object GetEnumDescription_Bit(Enum value, object ReturnType)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (fi == null) ? new DescriptionAttribute[0] : (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // The type of ReturnType only picks the result form and its value is ignored. For
            // example, passing 0 gives an int, and passing false gives a bool.
            if (ReturnType is int) //比對用
            {
                int result = 0;
                if (attributes.Length > 0)
                {
                    result = BitToInt(attributes[0].Description);
                    return result;
                }
                else
                {
                    return result;
                }
            }
            else if (ReturnType is bool) //明確回傳Bool
            {
                bool result = false;
                if (attributes.Length > 0)
                {
                    // Only a description of exactly 1 in binary, such as "1" or "0b01", is true.
                    // For example, "11" is 3 and gives false.
                    result = (BitToInt(attributes[0].Description) == 1) ? true : false;
                    return result;
                }
                else
                {
                    return result;
                }
            }
            else
            {
                if (attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
                else
                {
                    return "";
                }
            }
        }
        public static IEnumerable<Enum> GetFlags(Enum input)
        {
            // A zero-valued member always matches HasFlag, so it is yielded only for a zero input.
            // Composite members are yielded too when all their bits are set.
            foreach (Enum value in Enum.GetValues(input.GetType()))
                if (input.HasFlag(value) && (Convert.ToInt64(value) != 0 || Convert.ToInt64(input) == 0))
                    yield return value;
        }

        /// <summary>
        /// 将枚举转换为ArrayList
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <returns>Enum的Array</returns>
        public static IEnumerable<T> EnumToList<T>() //將Class轉為list<>
        {
            Type enumType = typeof(T);

            // Can't use type constraints on value types, so have to do check like this
            if (enumType.BaseType != typeof(Enum))
                throw new ArgumentException("T must be of type System.Enum");

            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);

            enumValList.AddRange(enumValArray.Cast<T>());

            return enumValList;
        }

        /// <summary>
        /// 獲取對應列舉索引值 對應列舉的下拉選項 泛型型型吃列舉型態，索引值回傳text
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inIndex">索引</param>
        /// <returns></returns>
        public static string GetEnumDescription<T>(int inIndex) //泛型，要轉換的檔案強制轉型後傳來
        {
            Type enumType = typeof(T);

            // Can't use type constraints on value types, so have to do check like this
            if (enumType.BaseType != typeof(Enum))
                throw new ArgumentException("T must be of type System.Enum");

            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);

            enumValList.AddRange(enumValArray.Cast<T>());

            // The index follows GetValues order, sorted by value. An out-of-range index throws
            // ArgumentOutOfRangeException.
            var value = enumValList[inIndex];

            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// 將字串轉換成Enum
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }


        /// <summary>
        /// 拿到enum各種value的 Description List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<string> GetDescriptions<T>()
        {
            Type enumType = typeof(T);

            // Can't use type constraints on value types, so have to do check like this
            if (enumType.BaseType != typeof(Enum))
                throw new ArgumentException("T must be of type System.Enum");

            Array enumValArray = Enum.GetValues(enumType);

            var cast_list = enumValArray.Cast<object>();

            List<T> enumValList = new List<T>(enumValArray.Length);

            // Parsing by name is lossless here. Members that share a value return the first name
            // found, so duplicate descriptions can appear.
            enumValList.AddRange(from val in cast_list select (T)Enum.Parse(enumType, val.ToString()));

            List<string> descriptionList = new List<string>();

            foreach (T value in enumValList)
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                descriptionList.Add((attributes.Length > 0) ? attributes[0].Description : value.ToString());
            }
            return descriptionList;
        }

        /// <summary>
        /// 依據列舉類型取得包含所有Description
        /// </summary>
        /// <param name="type">列舉類型</param>
        /// <returns>包含所有Description的泛型</returns>
        public static IEnumerable<string> GetDescriptions(Type type)
        {
            List<string> descriptionList = new List<string>();
            string[] names = Enum.GetNames(type);
            foreach (string name in names)
            {
                //使用指定名稱的列舉欄位
                FieldInfo fi = type.GetField(name);
                //如果列舉欄位上含有DescriptionAttribute
                object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), true);
                foreach (DescriptionAttribute attribute in attributes)
                {
                    //表示有含Description
                    descriptionList.Add(attribute.Description);
                }
            }
            return descriptionList;
        }

        /// <summary>  
        /// 獲取成員屬性列表 
        /// </summary>  
        /// <param name="value">Enum</param>  
        /// <returns></returns>  
        public static IEnumerable<string> GetDescriptions(Enum value)
        {
            List<string> descriptionList = new List<string>();
            //value代表此列舉物件  
            Type type = value.GetType();
            //value代表此列舉成員  
            string name = Enum.GetName(type, value);

            //使用指定名稱的列舉欄位
            FieldInfo fi = type.GetField(name);
            //如果列舉欄位上含有DescriptionAttribute
            object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), true);
            foreach (DescriptionAttribute attribute in attributes)
            {
                //表示有含Description
                descriptionList.Add(attribute.Description);
            }
            return descriptionList;
        }

        /// <summary>
        /// 依據 Description 判斷 Enum 中是否存在此值  
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="description"></param>  
        /// <returns>Enum 中是否存在此值</returns>  
        public static bool IsContainsDescription<T>(string description)
        {
            Type t = typeof(T);

            if (!t.IsEnum)
            {
                throw new InvalidOperationException();
            }
            // GetFields includes the compiler's value__ instance field. The match is by substring,
            // so a short description can match another member.
            foreach (var field in t.GetFields())
            {
                var attribute = System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    if (attribute.Description.Contains(description))
                        return true;
                }
                else
                {
                    if (field.Name == description)
                        return true;
                }
            }
            return false;
        }

        /// <summary>  
        /// 依據 Description 查詢 Enum 的值  
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="description"></param>  
        /// <returns>Description 屬性對應的 Enum 值</returns>  
        public static T GetValueFromDescription<T>(string description)
        {
            Type t = typeof(T);

            if (!t.IsEnum)
            {
                throw new InvalidOperationException();
            }
            // A field whose description is the text comes first; else the first field in order
            // whose description contains it wins. For example, "On" gives "On", not "Turn On".
            foreach (var field in t.GetFields().OrderBy(x => (System.Attribute.GetCustomAttribute(x, typeof(DescriptionAttribute)) as DescriptionAttribute)?.Description != description))
            {
                var attribute = System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    if (attribute.Description.Contains(description))
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException(string.Format("Not found.{0}", description));
        }


        /// <summary>
        /// 用在DrawingTestSetting的方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description"></param>
        /// <returns></returns>
        public static T GetValueFromDescription_DrawingTestSetting<T>(string description)
        {
            Type t = typeof(T);

            if (!t.IsEnum)
            {
                throw new InvalidOperationException();
            }
            foreach (var field in t.GetFields())
            {
                var attribute = System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attribute != null)
                {
                    //依照Description欄位檢查，若要使用原本值檢查，則使用else內的if
                    if (attribute.Description.Equals(description))
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException(string.Format("Not found.{0}", description));
        }

        /// <summary>
        /// The name match ignores case, and a number like "5" parses even if no member has that
        /// value.
        /// </summary>
        public static T ToEnum<T>(this string value) //自訂function
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }


        public static bool IsEnumDefined<T>(string value) where T : struct, IConvertible
        {
            if (string.IsNullOrEmpty(value))
                return false;

            // TryParse accepts any numeric string, so the value must also be a defined member;
            // the name match is case-sensitive.
            return Enum.TryParse(value, out T enumValue) && Enum.IsDefined(typeof(T), enumValue);
        }
    }
}
