namespace Winter
{
    /// <summary>
    /// One policy of an interaction (Config/InteractData): the policy's name, an optional
    /// condition and its parameters as text (null when it has none).
    /// </summary>
    public class PolicyData
    {
        public string policyName;
        public string policyCondition;
        public string[] policyParams;
    }
}
