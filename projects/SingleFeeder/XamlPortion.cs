/*
 * Holds one piece of XAML text with module flags; the edit methods replace Xaml with a new string,
 * and Join appends the next piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public class XamlPortion
    {
        public string Xaml { get; set; }

        public bool IsModuleXaml { get; set; }

        public bool IsModuleRange { get; set; }

        public int ModuleId { get; set; }

        public override string ToString() => Xaml;

        public void Replace(string oldString, string newString)
        {
            this.Xaml = this.Xaml.Replace(oldString, newString);
        }

        public void Remove(int startIndex, int count)
        {
            this.Xaml = this.Xaml.Remove(startIndex, count);
        }

        public void Insert(int startIndex, string newString)
        {
            this.Xaml = this.Xaml.Insert(startIndex, newString);
        }

        public bool StartsWith(string s) => this.Xaml.StartsWith(s);

        public void Join(XamlPortion next)
        {
            this.Xaml = string.Join(string.Empty, this.Xaml, next.Xaml);
        }

        /// <summary>
        /// Allows joining only when this piece opens a paragraph, the next does not, both share
        /// IsModuleXaml and, if includeModules, IsModuleRange. For example, "&lt;t:Paragraph&gt;"
        /// followed by "&lt;t:Span&gt;" with matching flags gives true.
        /// </summary>
        public bool JoinAllowed(XamlPortion next, bool includeModules)
            => this.Xaml.StartsWith("<t:Paragraph") && !next.Xaml.StartsWith("<t:Paragraph") &&
            this.IsModuleXaml == next.IsModuleXaml && (!includeModules || this.IsModuleRange == next.IsModuleRange);

    }
}
