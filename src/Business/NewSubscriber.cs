namespace AftermathClient.Business
{
    /// <summary>
    /// The details a new subscriber signs up with; id is filled in by the service.
    /// </summary>
    public class NewSubscriber
    {
        public string id { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Tel { get; set; }
    }
}
