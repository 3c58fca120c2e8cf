/*
 * Sends a user command string to a node and returns the node's result code and reply text, or an
 * error result when the command could not be executed.
 */
namespace ici
{
    public class usercmd
    {
        public static response execute(IciNode node, string usercmd)
        {
            object[] arg = new object[] { (byte)this_general.execute_user_cmd, usercmd };

            response response = new response();

            // The boxed struct is filled in by cmd.execute and unboxed back afterwards.
            object reply = (object)response; // Required by ici callback

            string err = cmd.execute(node, (int)IciService.ICI_CMD_THIS_NODE, arg, ref reply);

            response = (response)reply;

            // On failure result becomes error (-1) and reply holds the error text.
            if (err != null)
            {
                response.result = (int)result.error;
                response.reply = err;
            }
            return response;
        }

        public enum result
        {
            error = -1,
            ok = 0,
            cmd_not_found = 1,
            param_missing = 2,
            param_illegal = 3,
            dependent_start = 4,
            file_not_found = 5
        };

        public struct response
        {
            public string reply;
            public int result;

            public override string ToString()
            {
                return this.result.ToString() + " => " + this.reply;
            }
        };
    }
}
