namespace DashboardServer { internal static class Program { private static void Main() { } } }
