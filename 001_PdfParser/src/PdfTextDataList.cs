/*
 * An observable collection of extracted text pieces that caches their concatenated text,
 * rebuilding it only after the collection has changed.
 */
using BitMiracle.Docotic.Pdf;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace PdfParser
{
    class PdfTextDataList:ObservableCollection<PdfTextData>
    {
        private string _cachedString;
        private bool _isStringCurrent;

        public PdfTextDataList():base()
        {
            _cachedString = string.Empty;
            // Any add, remove, replace, move or reset marks the cache stale; changes inside an
            // existing item do not raise this event.
            CollectionChanged += (s, e) => _isStringCurrent = false;
        }

        public string GetString()
        {
            if (!_isStringCurrent)
            {
                lock (this)
                {
                    var str = new StringBuilder();
                    foreach (String s in this.Select(x => x.Text))
                    {
                        str.Append(s);
                    }
                    _cachedString = str.ToString();
                    _isStringCurrent = true;
                }
            }
            return _cachedString;
        }
    }
}
