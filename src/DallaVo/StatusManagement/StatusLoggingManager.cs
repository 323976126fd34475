/*
 * Forwards every status-logging call to an inner IStatusLogging handler. OnActivate creates that
 * handler as a DummyStatusLogging on the first activation only, so the forwarding methods need
 * that first activation to have run before they are called.
 */
namespace DallaVo.StatusManagement
{
	public class StatusLoggingManager : Manager, IStatusLogging
	{
        private IStatusLogging handler;

        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);
            if (firstActivation)
            {
                // Later activations keep this same handler, so the values it stored survive
                // reactivation.
                handler = new DummyStatusLogging();
            }
        }

        public void SetKeyValue(string key, object value)
        {
            this.handler.SetKeyValue(key, value);
        }

		public void Log(string message)
		{
            this.handler.Log(message);
		}

        public void SetUserIdentifier(string userId)
        {
            this.handler.SetUserIdentifier(userId);
        }

        public void SetUsername(string username)
        {
            this.handler.SetUsername(username);
        }

        public void SetUserEmailAddress(string emailAddress)
        {
            this.handler.SetUserEmailAddress(emailAddress);
        }
    }
}
