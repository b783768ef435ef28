/*
 * Carries the outcome of a distribution step as a success flag, a message list and a typed output
 * list. The message-only constructors always mark failure and supply an empty output list, so
 * callers can loop over outputTargets without a null check. The parameterless constructor leaves
 * both lists null.
 */
using System.Collections.Generic;

namespace SELMELIN.Data.Services
{
    public class DistributionResults<T>
    {
        public bool success { get; set; }
        public List<string> messages { get; set; }
        public List<T> outputTargets { get; set; }
        public DistributionResults()
        {
        }
        public DistributionResults(bool succeded, List<string> messages, List<T> rslts)
        {
            this.success = succeded;
            this.messages = messages;
            this.outputTargets = rslts;
        }
        public DistributionResults(List<string> messages)
        {
            this.success = false;
            this.messages = messages;
            this.outputTargets = new List<T>();
        }
        public DistributionResults(string message)
        {
            this.success = false;
            this.messages = new List<string>() { message };
            this.outputTargets = new List<T>();
        }
    }
}
