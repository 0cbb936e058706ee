namespace FenbeTia
{
    /// <summary>
    /// skill effect에 대한 정보를 기입하는 객체
    /// Action, Skill에 선언된 behaviours를 발동하기 위해 존재
    /// </summary>
    public class ActionDescription
    {
        /// <summary>
        /// May be null; the helpers then treat the action as having no behaviours.
        /// </summary>
        public BehaviourDescription[] BehaviourDescriptions;
    }
}
