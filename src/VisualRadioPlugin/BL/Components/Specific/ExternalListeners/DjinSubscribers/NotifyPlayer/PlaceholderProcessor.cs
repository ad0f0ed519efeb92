/*
 * Replaces percent-delimited placeholders in a text with values from the current and next player
 * elements. Title and artist tokens come from a fixed four-entry dictionary built on every call.
 * Regular-attribute tokens are formed from each element's schedule attribute names, prefixed by C.
 * or N. In the title path, missing elements or values become empty strings. The attribute path
 * instead leaves an element's tokens untouched when that element or its schedule info is null.
 */
using CommonUtils.Annotations;
using System.Collections.Generic;
using VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer.Models;

namespace VisualRadioPlugin.BL.Components.Specific.ExternalListeners.DjinSubscribers.NotifyPlayer
{
    /// <summary>
    /// Класс для обработки текста с плейсхолдерами
    /// </summary>
    public static class PlaceholderProcessor
    {
        /// <summary>
        /// Marks both ends of every placeholder; the position prefix and the field name sit between
        /// two of these.
        /// </summary>
        private const string SEPARATOR = "%";

        /// <summary>
        /// Position prefixes include the dot, so %C.Title% addresses the current element and
        /// %N.Title% the next one.
        /// </summary>
        private const string CURRENT = "C.";
        private const string NEXT = "N.";

        private const string TITLE = "Title";
        private const string ARTIST = "Artist";

        // Поддерживаемые плейсхолдеры:
        // %C.Title%, %C.Artist%
        // %N.Title%, %N.Artist%
        private const string CURRENT_TITLE_PLACEHOLDER = SEPARATOR + CURRENT + TITLE + SEPARATOR;
        private const string CURRENT_ARTIST_PLACEHOLDER = SEPARATOR + CURRENT + ARTIST + SEPARATOR;

        private const string NEXT_TITLE_PLACEHOLDER = SEPARATOR + NEXT + TITLE + SEPARATOR;
        private const string NEXT_ARTIST_PLACEHOLDER = SEPARATOR + NEXT + ARTIST + SEPARATOR;

        /// <summary>
        /// Обработка текста заголовка и артиста с плейсхолдерами
        /// </summary>
        public static string ProcessTitleAndArtistText(string text,
                                                       PlayerElem current_elem,
                                                       PlayerElem next_elem)
        {
            // The text must not be null, because the dictionary always has four entries and
            // Replace is called on it at once. Matching is ordinal and case-sensitive, so
            // %c.title% is left as is.
            foreach (var pair in BuildPlaceholderDictionary(current_elem, next_elem)) 
                text = text.Replace(pair.Key, pair.Value ?? string.Empty);

            return text;
        }


        // Обработка текста с обычными аттрибутами
        public static string ProcessRegularAttributeText(string text,
                                                         [CanBeNull] PlayerElem current_elem,
                                                         [CanBeNull] PlayerElem next_elem)
        {
            // The current element is substituted before the next one. If a value inserted for a
            // %C.…% token itself contains a %N.…% token, the second pass replaces that token too.
            text = ProcessElemRegularAttributeText(text, current_elem, CURRENT); 
            text = ProcessElemRegularAttributeText(text, next_elem, NEXT); 
            return text;
        }


        private static string ProcessElemRegularAttributeText(string text,
                                                              [CanBeNull] PlayerElem elem,
                                                              string position)
        {
            // Without the element or its schedule info there is nothing to look up, so this
            // element's tokens stay in the text unreplaced.
            if (elem?.ScheduleElemInfo == null)
                return text;

            foreach (var pair in elem.ScheduleElemInfo.ElemRegularAttribs)
            {
                // For position N. and an attribute key Genre the token is %N.Genre%. Keys are used
                // verbatim, so their case and spacing must match the text exactly.
                var placeholder_text = $"{SEPARATOR}{position}{pair.Key}{SEPARATOR}";
                text = text.Replace(placeholder_text, pair.Value ?? string.Empty);
            }

            return text;
        }


        private static Dictionary<string, string> BuildPlaceholderDictionary([CanBeNull] PlayerElem current_elem,
                                                                             [CanBeNull] PlayerElem next_elem)
        {
            // Title tokens map to the element's Name property. A null element yields null values,
            // which the caller turns into empty strings.
            return new Dictionary<string, string>{
                                            { CURRENT_TITLE_PLACEHOLDER, current_elem?.Name },
                                            { CURRENT_ARTIST_PLACEHOLDER, current_elem?.Artist },
                                            { NEXT_TITLE_PLACEHOLDER, next_elem?.Name },
                                            { NEXT_ARTIST_PLACEHOLDER, next_elem?.Artist }
                                         };
        }
    }
}
