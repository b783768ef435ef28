using SELMELIN.Utilities.Translation;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// SPIF Template Builder Helper POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on April 06 2017 10:20:00 AM
    /// </remarks>
    public sealed class SPIFTemplateBuildHelper
    {
        /// <summary>
        /// The backing property is private; the public property only exposes a getter, so the
        /// translator can be set only through the constructor.
        /// </summary>
        private ITranslator _translator { get; set; }
        public ITranslator Translator { get { return _translator; } }

        /// <summary>
        /// The translator given here is kept as it is, and a null one is kept too.
        /// </summary>
        public SPIFTemplateBuildHelper(ITranslator trans) {
            _translator = trans;
        }
    }
}
