/*
 * Stuck-state contract whose Clear and SetActive default to doing nothing; NeverStuck always
 * reports not stuck.
 */
namespace Enemies.NavigationSimpleFly
{
    public interface IStuckable
    {
        bool IsStuck { get; }
        public void Clear() { }
        public void SetActive(bool active) { }

        public class NeverStuck : IStuckable
        {
            public bool IsStuck => false;
        }
    }
}
