/*
 * saveSentenceInDb has an empty body. getSentencesFromDbMatchingString ignores matcher and returns
 * a one-element list with a fixed sentence. getImageForId returns whatever the supplied function
 * yields for id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace sfEditor_.dbSchnittstelle {
    public class DbSchnittstelle {
        public static void saveSentenceInDb(String sentence) {
        }
        public static List<String> getSentencesFromDbMatchingString(String matcher) {
            List<String> alist = new List<string>();
            alist.Add("das ist ein Satz");
            return alist;
        }
        public ImageSource getImageForId(int id, Func<int,ImageSource> function) {
            ImageSource imgsrc = null;
            imgsrc = function.Invoke(id);
            return imgsrc;
        }
    }
}
