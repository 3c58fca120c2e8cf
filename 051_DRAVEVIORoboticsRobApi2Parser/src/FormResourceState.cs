using DRAVEVIO.Robotics.RobApi2.Parser.Forms;


namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    /// <summary>
    /// State of a reply that carries forms; each form gives the action URL and the fields to post.
    /// </summary>
    public class FormResourceState : State
    {
        private FormCollection _forms;

        /// <summary>
        /// Sets the form collection for this resource
        /// </summary>
        /// <param name="forms"></param>
        public void SetFormCollection(FormCollection forms)
        {
            _forms = forms;
        }

        /// <summary>
        /// Returns the form collection for this resource state
        /// </summary>
        /// <returns></returns>
        public FormCollection GetFormCollection()
        {
            return _forms;
        }

        /// <summary>
        /// Returns a form based on the formName parameter.
        /// </summary>
        /// <param name="formName">The form to find in the form collection</param>
        /// <returns></returns>
        public Form GetForm(string formName)
        {
            // Throws if no form collection was set.
            return _forms.GetForm(formName);
        }
    }
}
