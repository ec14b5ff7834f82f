/*
 * Contract for setting up a language and for splitting a sentence's words into NumberInfo parts
 * with an ending option.
 */
using System.Collections.Generic;
using System.Globalization;
using Cysharp.Threading.Tasks;


namespace VALROVIA.NumberSentenceToSpeech {
public interface INumberSentenceDecomposer {
    UniTask<string> InitializeLanguage(CultureInfo culture);
    List<NumberInfo> DecomposeSentenceIntoNumberInfos(List<string> numberSentence, Option endingStyle);
}
}
