/*
 * Checks that a request class's .NET constructor can be mirrored in C++ by matching each of its
 * parameters to a property, and builds the C++ parameter list from those matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Ein C++-Konstruktor einer Request-Klasse: jeder Parameter des .NET-Konstruktors muss einer
    /// gleichnamigen Eigenschaft desselben Typs entsprechen.
    /// </summary>
    internal class CPPGeneratedConstructor
    {
        public bool IsParameterless { get; private set; }

        public bool IsValid { get; private set; }

        public List<CPPGeneratedProperty> Parameters { get; private set; }

        public CPPGeneratedConstructor(CPPGeneratedCode code, ConstructorInfo constructorInfo)
        {
            ParameterInfo[] parameters = constructorInfo.GetParameters();
            IsParameterless = parameters.Length == 0;
            IsValid = true;
            Parameters = new List<CPPGeneratedProperty>();
            foreach (ParameterInfo parameter in parameters)
            {
                // Names are matched ignoring case, so a parameter documentId finds a property
                // DocumentId.
                PropertyInfo property = code.TargetType.GetProperty(parameter.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // eine Nullable-Eigenschaft (z.B. DocumentTree?) passt zum Parameter ihres Grundtyps
                var generatedProperty = property != null && (Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) == parameter.ParameterType
                    ? new CPPGeneratedProperty(property, code) : null;
                // The first parameter without a matching valid property marks the constructor
                // invalid and stops the loop, leaving Parameters with only the matches before it.
                if (generatedProperty == null || !generatedProperty.IsValid)
                {
                    System.Console.WriteLine("CPPGeneratedConstructor: Parameter {0} of {1} has no property of the same name and type.", parameter.Name, code.TargetType.Name);
                    IsValid = false;
                    break;
                }
                Parameters.Add(generatedProperty);
            }
        }

        public void AddConstructorParams(StringBuilder builder)
        {
            // Joins the C++ parameter of each matched property with commas in constructor order; a
            // parameterless constructor yields an empty string.
            builder.Append(string.Join(", ", Parameters.Select(param => param.GetParameter()).ToArray()));
        }
    }
}
