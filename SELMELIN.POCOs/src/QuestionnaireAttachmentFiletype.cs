/*
 * Questionnaire attachment file kinds: Image is 100 and VoiceRecording is 200.
 */
namespace SELMELIN.POCOs
{
    public enum QuestionnaireAttachmentFiletype
    {
        Image = 100,
        VoiceRecording = 200
    }
}
