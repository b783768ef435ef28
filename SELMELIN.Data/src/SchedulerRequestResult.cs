/*
 * Pairs a validity flag with a message describing a request outcome.
 */
namespace SELMELIN.Data
{
   public class SchedulerRequestResult
   {
      public bool IsValid { get; set; }
      public string Message { get; set; }

 

      /// <summary>
      /// Stores both arguments as given, including a null message.
      /// </summary>
      public SchedulerRequestResult(bool valid, string msg)
      {
         IsValid = valid;
         Message = msg;
      }
   }
}
