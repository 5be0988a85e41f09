/*
 * Console example that parses the connection string given as first argument, prints it with user
 * and password masked, then reads the database date through SysdateWorker and prints it. The exit
 * code is 0 on success and 1 for a missing argument or a failure.
 */
using GallaTor.Data.Oracle;
using GallaTor.Data.Oracle.Example;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

if (args.Length == 0 || string.IsNullOrEmpty(args[0])) {
    Console.WriteLine("Usage : GallaTor.Data.Oracle.Example \"Data Source=hôte:port/service;User Id=utilisateur;Password=mot de passe\"");
    return 1;
}

var cnx = OracleConnectionString.Parse(args[0]);
using var services = new ServiceCollection().AddLogging(builder => builder.AddConsole()).BuildServiceProvider();
Console.WriteLine(cnx.GetConnectionString(true));

try {
    Console.WriteLine(new SysdateWorker(cnx, services).GetSysdate());
    return 0;
} catch (Exception ex) {
    services.GetRequiredService<ILogger<SysdateWorker>>().LogError("{Message}", ex.Message);
    return 1;
}
