namespace Internal
{
    internal struct UIInstructionParameters
    {
        /// <summary>
        /// This is a name paired with a string value, both as given.
        /// </summary>
        internal string name;
        internal string value;

        internal UIInstructionParameters(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }
}
