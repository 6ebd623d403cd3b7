/*
 * Builds the C++ header and source text for one command class, as either a request or a response,
 * by reflecting over a .NET type. Callers run GenerateNames, then GenerateCommandType, then
 * GeneratePropertyObjects, and finally GenerateContent. Each step relies on state set by the
 * earlier ones: BaseName, CommandType, and the property and constructor lists. A step that can't
 * map the type sets IsValid to false and writes a console message. GenerateContent fills
 * HeaderContent and CPPContent, and hands per-member text to the property and constructor objects.
 * Static helpers build the response factory function and the children list from many types at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace SingleFeeder
{
    internal class CPPGeneratedCode : CPPGeneratedCodeBase
    {
        /// <summary>
        /// Wenn true, dann wird eine Response-CPP-Code-Datei generiert.
        /// Wenn false, dann wird eine Request-CPP-Code-Datei generiert.
        /// </summary>
        public bool IsResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Für den angegebenen Typ wird die CPP-Version generiert.
        /// </summary>
        public Type TargetType
        {
            get;
            set;
        }

        /// <summary>
        /// Der aus dem Klassennamen ermittelte Enum-Wert.
        /// </summary>
        public SingleFeederIOCommand.SingleFeederIOType CommandType
        {
            get;
            private set;
        }

        /// <summary>
        /// Name der Klasse ohne prefix (SingleFeeder) und ohne Suffix (Response) -> z.B. ClearCounters.
        /// </summary>
        public string BaseName
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the properties accepted by GeneratePropertyObjects, in reflection order. They
        /// drive every per-property block of both output files.
        /// </summary>
        private List<CPPGeneratedProperty> generatedProperties = new List<CPPGeneratedProperty>();

        /// <summary>
        /// Filled only for requests, with one entry per public constructor that takes parameters.
        /// </summary>
        private List<CPPGeneratedConstructor> generatedConstructors = new List<CPPGeneratedConstructor>();

        public List<CPPGeneratedProperty> GeneratedProperties
        {
            get { return generatedProperties; }
        }

        public List<CPPGeneratedConstructor> GeneratedConstructors
        {
            get { return generatedConstructors; }
        }

        public const string ChildrenRegion = "children";

        public const string ResponseFactoryMethodName = "fromTypeValue";

        public const string cliCommandIO = "cliCommandIO.h";

        private string _defineName;
        public string DefineName
        {
            get
            {
                // Built lazily and cached, so CommandType must be set before the first read. For
                // example, CommandType Canceled gives "CLI_TYPE_CANCELED".
                if(string.IsNullOrEmpty(_defineName))
                {
                    _defineName = "CLI_TYPE_" + CommandType.ToString().ToUpper();
                }
                return _defineName;
            }
        }

        private CPPCodeGenerator generator;
        
        /// <summary>
        /// Properties carrying this attribute are included even when they are declared on a base
        /// type.
        /// </summary>
        private static readonly Type includeAttributeType = typeof(CPPCodeGenerationIncludeAttribute);

        public CPPGeneratedCode(Type targetType, bool isResponse, CPPCodeGenerator generator)
        {
            TargetType = targetType;
            IsResponse = isResponse;
            this.generator = generator;
        }

        /// <summary>
        /// CPPTypeName becomes "cli" followed by BaseName. Type names that don't start with
        /// "SingleFeeder" mark the object invalid and leave BaseName unset.
        /// </summary>
        public void GenerateNames()
        {
            string typeName = TargetType.Name;
            if (typeName.StartsWith("SingleFeeder"))
            {
                BaseName = CPPCodeGenerator.RemovePrefixSingleFeeder(typeName);
                CPPTypeName = "cli" + BaseName;
                IsValid = true;
            }
            else
            {
                IsValid = false;
                System.Console.WriteLine("GenerateCPPTypeName: Type {0} can't be generated. The Name does not Start with {1}", typeName, "SingleFeeder");
            }
        }

        /// <summary>
        /// Needs BaseName from GenerateNames; a null BaseName would throw at EndsWith.
        /// </summary>
        public void GenerateCommandType()
        {
            string suffix = GetSuffix();
            if(!BaseName.EndsWith(suffix))
            {
                System.Console.WriteLine("GenerateCommandTypeName: Type {0} can't be generated. The Name does not end with {1}", TargetType.Name, suffix);
                IsValid = false;
                return;
            }
            // EndsWith has already passed, so cutting from the last occurrence removes exactly the
            // suffix. For example, "ClearCountersResponse" becomes "ClearCounters", which is then
            // parsed as an enum name.
            string commandTypeName = BaseName.Remove(BaseName.LastIndexOf(suffix));
            SingleFeederIOCommand.SingleFeederIOType commandType;
            if(Enum.TryParse(commandTypeName, out commandType))
            {
                CommandType = commandType;
            }
            else
            {
                System.Console.WriteLine("GenerateCommandTypeName: Type {0} can't be generated. \"{1}\" is not a known Enum-Value", TargetType.Name, commandTypeName, suffix);
                IsValid = false;
                return;
            }
        }

        private string GetSuffix()
        {
            return IsResponse ? "Response" : "Request";
        }

        public void GeneratePropertyObjects()
        {
            IsValid = true;
            // Takes properties declared directly on TargetType, plus inherited ones marked with
            // the include attribute.
            foreach (PropertyInfo property in TargetType.GetProperties().Where(prop => prop.DeclaringType == TargetType ||
                                                                                          Attribute.IsDefined(prop, includeAttributeType))) 
            {
                var generatedProperty = new CPPGeneratedProperty(property, this);
                if (generatedProperty.IsValid)
                {
                    generatedProperties.Add(generatedProperty);
                }
                else
                {
                    // The first invalid property stops the scan, so later properties are not
                    // collected.
                    IsValid = false;
                    break;
                }
            }
            // Only requests get constructor objects; the C++ response class gets a single default
            // constructor instead.
            if (!IsResponse)
            {
                foreach (ConstructorInfo constructorInfo in TargetType.GetConstructors())
                {
                    var generatedConstructor = new CPPGeneratedConstructor(this, constructorInfo);
                    // Parameterless constructors are skipped without affecting validity.
                    if (!generatedConstructor.IsParameterless)
                    {
                        if (generatedConstructor.IsValid)
                        {
                            generatedConstructors.Add(generatedConstructor);
                        }
                        else
                        {
                            IsValid = false;
                            break;
                        } 
                    }
                }
                // This also fires when the very first constructor with parameters was invalid,
                // because the break leaves the list empty.
                if (generatedConstructors.Count == 0)
                {
                    System.Console.WriteLine("GenerateCommandTypeName: Type {0} can't be generated. There were no constructors generated. Does the type have a constructor (except Parameterless) and is it public?", TargetType.Name);
                    IsValid = false;
                }
            }
        }

        public override void GenerateContent()
        {
            GenerateHeaderContent();
            GenerateCPPContent();
        }

        /// <summary>
        /// The header is written in this order: the command-type define, property defines, property
        /// enums, the class with private fields, then the public constructors, getters and
        /// enum-to-string declarations.
        /// </summary>
        private void GenerateHeaderContent()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine();

            // The type define is written only when the generator allows it for this CommandType.
            if(generator.CanGenerateDefine(CommandType))
            {
                CPPCodeGenerator.BeginDefine(builder);
                builder.Append(DefineName);
                CPPCodeGenerator.EndDefine(builder, CommandType);
                builder.AppendLine();
            }
            foreach (var cppGeneratedProperty in generatedProperties)
            {
                cppGeneratedProperty.GetDefines(builder);
            }

            foreach (var cppGeneratedProperty in generatedProperties)
            {
                cppGeneratedProperty.GetEnumForHeader(builder);
            }

            BeginHeaderClass(builder);

            foreach (var cppGeneratedProperty in generatedProperties)
            {
                cppGeneratedProperty.GetHeaderField(builder);
            }

            BeginHeaderClassPublic(builder);

            AddHeaderConstructors(builder);

            foreach (var cppGeneratedProperty in generatedProperties)
            {
                cppGeneratedProperty.GetGetterForHeader(builder);
                if(cppGeneratedProperty.IsEnum)
                {
                    cppGeneratedProperty.GetEnumToStringMethodForHeader(builder);
                }
            }

            EndHeaderClass(builder);
            
            HeaderContent = builder.ToString();
        }

        private void BeginHeaderClass(StringBuilder builder)
        {
            // For example, "class cliClearCountersResponse: public cliResponse", followed by an
            // open private section. The base class name comes from the suffix.
            builder.AppendFormat("\r\n\r\nclass {0}: public cli{1}\r\n{{\r\nprivate:\r\n", CPPTypeName, GetSuffix());
        }

        private void BeginHeaderClassPublic(StringBuilder builder)
        {
            builder.Append("\r\npublic:\r\n");
        }

        /// <summary>
        /// Responses declare one parameterless constructor. Requests declare one constructor per
        /// generated constructor, with the same parameter list.
        /// </summary>
        private void AddHeaderConstructors(StringBuilder builder)
        {
            if (IsResponse)
            {
                builder.AppendFormat("\r\n    {0}();\r\n", CPPTypeName);
            }
            else
            {
                foreach (var generatedConstructor in generatedConstructors)
                {
                    builder.AppendFormat("\r\n    {0}(", CPPTypeName);

                    generatedConstructor.AddConstructorParams(builder);

                    builder.AppendLine(");");
                }
            }
        }

        private void EndHeaderClass(StringBuilder builder)
        {
            if(IsResponse)
            {
                // Responses also declare feedData, and this line closes the class.
                builder.Append("\r\n    void feedData();\r\n};\r\n");
            }
            else
            {
                CPPGeneratedCodeBase.EndHeaderClassSimple(builder);
            }
        }

        /// <summary>
        /// The source file contains the generated-file notice, includes for stdafx, the cliRequest
        /// or cliResponse header and cliCommandIO.h, then the constructors. Responses additionally
        /// get getter implementations and feedData.
        /// </summary>
        private void GenerateCPPContent()
        {
            StringBuilder cppContent = new StringBuilder();

            CPPGeneratedCodeBase.AutoGeneratedInfo(cppContent);

            CPPGeneratedCodeBase.IncludesAndNamespaceStd(cppContent, stdafx, GetHeaderFileName(), cliCommandIO);

            if (IsResponse)
            {
                AddConstructorImplementation(cppContent);
            }
            else
            {
                foreach (var generatedConstructor in generatedConstructors)
                {
                    AddConstructorImplementation(cppContent, generatedConstructor);
                }
            }

            if(IsResponse)
            {
                foreach (var cppGeneratedProperty in generatedProperties)
                {
                    cppGeneratedProperty.GetGetterImplementation(cppContent);
                    if(cppGeneratedProperty.IsEnum)
                    {
                        cppGeneratedProperty.GetEnumToStringMethodImplementation(cppContent);
                    }
                }

                // feedData loops over nextDataPair. In each pass the simple-property feed calls
                // are chained with ||, so C++ short-circuiting stops at the first call that yields
                // true and continues the loop. Otherwise the enum feed calls run.
                cppContent.AppendFormat("\r\nvoid {0}::feedData()\r\n{{\r\n\twhile(nextDataPair())\r\n\t{{\r\n", CPPTypeName);

                IEnumerable<CPPGeneratedProperty> simpleProperties = generatedProperties.Where(prop => !prop.IsEnum);
                IEnumerable<CPPGeneratedProperty> enumProperties = generatedProperties.Where(prop => prop.IsEnum);

                // With no simple properties, no if block is written, and the loop body holds only
                // the enum feed calls.
                if (simpleProperties.Count() > 0)
                {
                    cppContent.AppendLine("\t\tif(");


                    // The flag puts "||" between calls but not before the first one.
                    bool first = true;
                    foreach (var generatedProperty in simpleProperties)
                    {
                        if (!first)
                        {
                            cppContent.AppendLine("\t\t\t||");
                        }
                        else
                        {
                            first = false;
                        }
                        generatedProperty.GetFeedDataCall(cppContent);
                    }

                    cppContent.Append("\t\t\t)\r\n\t\t{\r\n\t\t\tcontinue;\r\n\t\t}\r\n");
                }

                foreach (var generatedProperty in enumProperties)
                {
                    generatedProperty.GetEnumFeedDataCall(cppContent);
                }

                cppContent.AppendLine("\t}");
                cppContent.AppendLine("}");
            }
            
            CPPContent = cppContent.ToString();
        }

        /// <summary>
        /// Responses pass no constructor object, which yields an empty parameter list.
        /// </summary>
        private void AddConstructorImplementation(StringBuilder builder, CPPGeneratedConstructor generatedConstructor = null)
        {
            BeginConstructorImplementation(builder);

            if (!IsResponse)
            {
                if (generatedConstructor != null)
                {
                    generatedConstructor.AddConstructorParams(builder);
                }
            }

            // Every constructor sets type to this command's define, which the factory method also
            // matches against.
            builder.AppendFormat(")\r\n{{\r\n    type = {0};\r\n", DefineName);

            if (!IsResponse)
            {
                if (generatedConstructor != null)
                {
                    // Requests assert each constructor parameter. Responses instead apply default
                    // assertions to every generated property.
                    foreach (CPPGeneratedProperty param in generatedConstructor.Parameters)
                    {
                        param.GetConstructorAssertion(builder);
                    }
                }
            }
            else
            {
                foreach (var cppGeneratedProperty in generatedProperties)
                {
                    cppGeneratedProperty.GetConstructorDefaultAssertion(builder);
                }
            }

            builder.AppendLine("}");
        }

        private string GetHeaderFileName()
        {
            // Gives "cliRequest.h" or "cliResponse.h", the header of the base class.
            return string.Format("cli{0}.h", GetSuffix());
        }

        /// <summary>
        /// Builds cliResponse::fromTypeValue, which compares elementName with each response's
        /// define using wcscmp and returns a new instance of the first match. It returns 0 when
        /// nothing matches, so the order of responseObjects decides which type wins on duplicate
        /// defines.
        /// </summary>
        public static string BuildResponseFactoryMethod(IEnumerable<CPPGeneratedCode> responseObjects)
        {
            var returnValue = new StringBuilder();

            returnValue.AppendFormat("\r\ncliResponse* cliResponse::{0}({1} elementName)\r\n{{\r\n", ResponseFactoryMethodName, CPPCodeGenerator.CPPType.LPCWSTR);

            foreach (CPPGeneratedCode currentResponseObject in responseObjects)
            {
                returnValue.AppendFormat("    if(wcscmp(elementName, {0}) == 0)\r\n    {{\r\n        return new {1}();\r\n    }}\r\n", currentResponseObject.DefineName, currentResponseObject.CPPTypeName);
            }
            
            returnValue.Append("\r\n    return 0;\r\n}\r\n");

            return returnValue.ToString();
        }

        internal static string GetChildren()
        {
            // Writes one tab-indented push_back line per entry in SingleFeederIOCommand.children,
            // joined with CRLF and with no trailing newline.
            return string.Join("\r\n", SingleFeederIOCommand.children.Select(child => string.Format("\tchildren.push_back(\"{0}\");", child)).ToArray());
        }
    }
}
