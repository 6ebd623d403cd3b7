/*
 * Declares an attribute with no members or arguments that only marks code.
 */
using System;

namespace SingleFeeder
{
    class CPPCodeGenerationIncludeAttribute : Attribute
    {
        public CPPCodeGenerationIncludeAttribute()
            : base ()
        {
        }
    }
}
