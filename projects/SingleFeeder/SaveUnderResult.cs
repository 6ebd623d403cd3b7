/*
 * Bundles a canceled flag, a DocumentTree, an integer BookId, a Xaml string and a tabObject into
 * one mutable object with plain get/set properties, so they can be returned together.
 */
using sfEditor_.Assist;

namespace SingleFeeder
{
    public class SaveUnderResult
    {
        bool Canceled_;
        DocumentTree Tree_;
        int BookId_;
        string Xaml_;
        tabObject TabObject_;

        public bool Canceled { get =>  Canceled_; set => Canceled_ =  value; }
        public DocumentTree Tree { get => Tree_; set => Tree_ = value; }
        public int BookId { get => BookId_; set => BookId_ =  value; }
        public string Xaml { get => Xaml_; set => Xaml_ = value; }
        public tabObject TabObject { get => TabObject_; set => TabObject_ = value; }

    }
}
