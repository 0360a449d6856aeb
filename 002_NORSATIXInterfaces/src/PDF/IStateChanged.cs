/*
 * Defines the progress states a parser reports and the event payload that carries the state, a
 * message and a page number; ToString turns that payload into display text.
 */
namespace NORSATIX.Interfaces.PDF
{
    public enum State
    {
        InPocess,
        Done,
        Error
    }

    public class StateChangedEventArgs
    {
        public State Status { get; set; }

        public string Message { get; set; }

        /// <summary> Page number. -1 if not applied or no page </summary>
        public int PageNumber { get; set; }

        public StateChangedEventArgs(State status, string message, int pageNumber)
        {
            Status = status;
            Message = message;
            PageNumber = pageNumber;
        }

        /// <summary>
        /// Picks the text by status: Done ignores Message, Error puts its prefix before it, and
        /// InPocess puts Message on its own line plus a page line unless PageNumber is -1; any
        /// other Status value returns an empty string.
        /// </summary>
        public override string ToString()
        {
            var result = string.Empty;

            switch (Status)
            {
                case State.Done:
                    result = "Done";
                    break;

                case State.Error:
                    result = "Error: " + Message;
                    break;

                case State.InPocess:
                    result = "Processing" + System.Environment.NewLine + Message;
                    if (PageNumber != -1)
                    {
                        result += System.Environment.NewLine + "Page number " + PageNumber;
                    }
                    break;
            }

            return result;
        }
    }

    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs args);
}
