/*
 * Holds a name, an integer id and a short language string that are set once by the constructor and
 * read through the get methods.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;

namespace sfEditor_
{
    public class ExternalDropper
    {
        private string name;
        private int id;
        private string shortLang;

        public ExternalDropper(string name, int id, string shortLang)
        {
            this.name = name;
            this.id = id;
            this.shortLang = shortLang;
        }

        public int getID()
        {
            return id;
        }

        public string getName()
        {
            return name;
        }
        public string getShortLang()
        {
            return shortLang;
        }
    }
}
