public class ChallengeTests {}
