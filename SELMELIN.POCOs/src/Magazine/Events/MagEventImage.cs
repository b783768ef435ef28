/*
 * Result of an event image operation: attachment ID, image string, message and success flag.
 */
namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventImage
    {
        public int AttachmentId { get; set; }
        public string Image { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
    }
}
