/*
 * Turns one reflected property of a request or response class into C++ text, appended to
 * caller-supplied StringBuilders: a name define, an enum class for enum types, a field, a getter,
 * enum-to-string helpers, feed calls and constructor code. The constructor unwraps Nullable, picks
 * the supported type and sets IsValid. All C++ names derive from the property name, and enum types
 * are prefixed with code.CPPTypeName. For responses, the header methods only declare the getter
 * and enum-to-string function and the source methods write their bodies. For requests, the header
 * methods write the bodies inline.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Eine Eigenschaft einer Request- oder Response-Klasse als C++-Feld mit Getter. Unterstützt
    /// werden string, int, bool, string[] und Enums (auch Nullable); ein Enum wird zu einer
    /// "enum class" mit dem Klassennamen als Präfix.
    /// </summary>
    internal class CPPGeneratedProperty
    {
        private PropertyInfo property;
        private CPPGeneratedCode code;
        /// <summary>
        /// The property type with Nullable unwrapped, so int? is handled as int and a nullable enum
        /// as its enum.
        /// </summary>
        private Type type;

        /// <summary>
        /// Set once by the constructor. It is true only for enums, string, int, bool and string[].
        /// </summary>
        public bool IsValid { get; private set; }

        public bool IsEnum { get; private set; }

        public string Name
        {
            get { return property.Name; }
        }

        private string FieldName
        {
            // Lower-cases only the first letter, for example "UserName" gives "userName".
            get { return char.ToLowerInvariant(Name[0]) + Name.Substring(1); }
        }

        private string DefineName
        {
            // For example "FileId" gives "CLI_NAME_FILEID".
            get { return "CLI_NAME_" + Name.ToUpper(); }
        }

        private string EnumTypeName
        {
            // For example CPPTypeName "LoginResponse" and property "Status" give
            // "LoginResponseStatus".
            get { return code.CPPTypeName + Name; }
        }

        private string FieldType
        {
            get
            {
                if (IsEnum) return EnumTypeName;
                if (type == typeof(string)) return CPPCodeGenerator.CPPType.wstring.ToString();
                if (type == typeof(string[])) return "vector<wstring>";
                // Every type other than int falls through to bool here.
                return (type == typeof(int) ? CPPCodeGenerator.CPPType.@int : CPPCodeGenerator.CPPType.@bool).ToString();
            }
        }

        private string ReturnType
        {
            // Strings and string lists are returned as const references to the stored field, so
            // the caller gets no copy; int, bool and enums are returned by value.
            get { return type == typeof(string) || type == typeof(string[]) ? "const " + FieldType + "&" : FieldType; }
        }

        public CPPGeneratedProperty(PropertyInfo property, CPPGeneratedCode code)
        {
            this.property = property;
            this.code = code;
            // GetUnderlyingType returns null for a type that is not Nullable, so the ?? keeps the
            // declared type.
            type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            IsEnum = type.IsEnum;
            // An unsupported type only logs a message; the object is still built, and IsValid is
            // what marks it.
            IsValid = IsEnum || type == typeof(string) || type == typeof(int) || type == typeof(bool) || type == typeof(string[]);
            if (!IsValid)
            {
                System.Console.WriteLine("CPPGeneratedProperty: Type {0} of {1}.{2} can't be generated.", type.Name, code.TargetType.Name, Name);
            }
        }

        #region Header

        public void GetDefines(StringBuilder builder)
        {
            // The #ifndef guard lets the same property name appear in several generated classes
            // without redefining the macro, e.g. "#define CLI_NAME_ID L"Id"".
            builder.AppendFormat("#ifndef {0}\r\n#define {0} L\"{1}\"\r\n#endif\r\n", DefineName, Name);
        }

        public void GetEnumForHeader(StringBuilder builder)
        {
            if (IsEnum)
            {
                // The C++ enum carries only the names, in Enum.GetNames order (sorted by value),
                // with no explicit values.
                builder.AppendFormat("\r\nenum class {0}\r\n{{\r\n    {1}\r\n}};\r\n", EnumTypeName, string.Join(",\r\n    ", Enum.GetNames(type)));
            }
        }

        public void GetHeaderField(StringBuilder builder)
        {
            builder.AppendFormat("    {0} {1};\r\n", FieldType, FieldName);
        }

        /// <summary>
        /// Responses declare the getter (the body is in the source file), requests define it here.
        /// </summary>
        public void GetGetterForHeader(StringBuilder builder)
        {
            // For a string property Title on a request this writes "const wstring& getTitle()
            // const { return title; }".
            builder.AppendFormat(code.IsResponse ? "    {0} get{1}() const;\r\n" : "    {0} get{1}() const {{ return {2}; }}\r\n", ReturnType, Name, FieldName);
        }

        public void GetEnumToStringMethodForHeader(StringBuilder builder)
        {
            // A response header only declares the static function, and its body comes from
            // GetEnumToStringMethodImplementation. A request gets the whole body inline, indented
            // four spaces.
            if (code.IsResponse)
                builder.AppendFormat("    static LPCWSTR {0}ToString({1} value);\r\n", Name, EnumTypeName);
            else
                GetEnumToString(builder, "static LPCWSTR " + Name + "ToString", "    ");
        }

        #endregion

        #region Source

        public void GetGetterImplementation(StringBuilder builder)
        {
            // Qualified with code.CPPTypeName, so its signature matches the declaration
            // GetGetterForHeader writes for responses.
            builder.AppendFormat("\r\n{0} {1}::get{2}() const\r\n{{\r\n    return {3};\r\n}}\r\n", ReturnType, code.CPPTypeName, Name, FieldName);
        }

        public void GetEnumToStringMethodImplementation(StringBuilder builder)
        {
            builder.AppendLine();
            // No indent, because this body stands at file level rather than inside the class.
            GetEnumToString(builder, "LPCWSTR " + code.CPPTypeName + "::" + Name + "ToString", string.Empty);
        }

        private void GetEnumToString(StringBuilder builder, string head, string indent)
        {
            // Doubled braces are literal braces in AppendFormat; index 0 repeats the indent on
            // every line.
            builder.AppendFormat("{0}{1}({2} value)\r\n{0}{{\r\n{0}    switch(value)\r\n{0}    {{\r\n", indent, head, EnumTypeName);
            foreach (string member in Enum.GetNames(type))
            {
                // Each case returns the member name itself as a wide literal, so the text matches
                // the C# enum name.
                builder.AppendFormat("{0}    case {1}::{2}: return L\"{2}\";\r\n", indent, EnumTypeName, member);
            }
            // A value that matches no case gives an empty string.
            builder.AppendFormat("{0}    }}\r\n{0}    return L\"\";\r\n{0}}}\r\n", indent);
        }

        public void GetFeedDataCall(StringBuilder builder)
        {
            // Any type other than string, string[] or int maps to "Bool", enums included. For
            // example, an int property Count writes "feedInt(CLI_NAME_COUNT, count)".
            string kind = type == typeof(string) ? "String" : type == typeof(string[]) ? "StringList" : type == typeof(int) ? "Int" : "Bool";
            builder.AppendFormat("\t\t\tfeed{0}({1}, {2})\r\n", kind, DefineName, FieldName);
        }

        public void GetEnumFeedDataCall(StringBuilder builder)
        {
            foreach (string member in Enum.GetNames(type))
            {
                // One block per member: if the data equals the member name, the field is set to
                // that enum value and the loop moves on. For example, member Open writes "status =
                // LoginResponseStatus::Open".
                builder.AppendFormat("\t\tif(isData({0}, L\"{1}\"))\r\n\t\t{{\r\n\t\t\t{2} = {3}::{1};\r\n\t\t\tcontinue;\r\n\t\t}}\r\n", DefineName, member, FieldName, EnumTypeName);
            }
        }

        /// <summary>
        /// Request constructors store the parameter (if the class declares the field) and add it
        /// to the data sent.
        /// </summary>
        public void GetConstructorAssertion(StringBuilder builder)
        {
            // A parameter is stored only when the class has a generated property of the same name;
            // otherwise it is just sent.
            if (code.GeneratedProperties.Any(generated => generated.Name == Name))
            {
                builder.AppendFormat("    this->{0} = {0};\r\n", FieldName);
            }
            // Enums are sent through their ToString helper, so the data holds the member name, not
            // a number.
            builder.AppendFormat("    addData(L\"{0}\", {1});\r\n", Name, IsEnum ? Name + "ToString(" + FieldName + ")" : FieldName);
        }

        public void GetConstructorDefaultAssertion(StringBuilder builder)
        {
            // An enum starts at the first name of Enum.GetNames (lowest value), an int at 0 and a
            // bool at false. Strings and lists keep their C++ default.
            if (IsEnum)
                builder.AppendFormat("    {0} = {1}::{2};\r\n", FieldName, EnumTypeName, Enum.GetNames(type).First());
            else if (type == typeof(int) || type == typeof(bool))
                builder.AppendFormat("    {0} = {1};\r\n", FieldName, type == typeof(int) ? "0" : "false");
        }

        public string GetParameter()
        {
            // Strings are taken as LPCWSTR, string lists as const references, and every other type
            // by value.
            if (type == typeof(string))
                return CPPCodeGenerator.CPPType.LPCWSTR + " " + FieldName;
            return (type == typeof(string[]) ? "const vector<wstring>&" : FieldType) + " " + FieldName;
        }

        #endregion
    }
}
