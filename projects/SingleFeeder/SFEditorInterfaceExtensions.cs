/*
 * Collects every image of a Telerik RadDocument into one list. Plain inline images come first,
 * followed by the image inlines held inside floating image blocks.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Model;
using SingleFeeder;



namespace SingleFeeder {
    public static class SFEditorInterfaceExtensions {
        public static List<ImageInline> GetAllImages(this RadDocument document) {
            List<ImageInline> imageInlines = document.EnumerateChildrenOfType<ImageInline>().ToList();
            imageInlines.AddRange(document.EnumerateChildrenOfType<FloatingImageBlock>().Select(floating => floating.ImageInline));
            return imageInlines;
        }
    }
}
