/*
 * Pairs a text title with a WPF ImageSource as one item, each kept in a private field behind a
 * read-write property.
 */
using System.Windows.Media;

namespace sfEditor_.Windows
{
    public class MyImageClass 
    {
        string title;
        ImageSource image;
        /// <summary>
        /// Assigns through the property setters and checks neither argument, so null is stored as
        /// given.
        /// </summary>
        public MyImageClass(string title, ImageSource image) 
        {
            Title = title;
            Image = image;
        }

       public string Title
       {
           get
           {
               return this.title;
           }
           set
           {
               this.title = value;
           }
       }
        public ImageSource Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }
    }
}
