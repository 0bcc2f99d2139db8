// Stand-in for the drone's SD card: a real FTP server (FubarDev.FtpServer) on loopback over the
// card folder, with the camera's user and password.
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

public class SdCardServer
{
	readonly ServiceProvider services;
	readonly IFtpServerHost host;

	public SdCardServer (string folder, string address, int port, string user, string password) {
		var collection = new ServiceCollection ();
		collection.Configure<DotNetFileSystemOptions> (o => o.RootPath = folder);
		collection.Configure<FtpServerOptions> (o => { o.ServerAddress = address; o.Port = port; });
		collection.AddFtpServer (builder => builder.UseDotNetFileSystem ());
		collection.AddSingleton<IMembershipProvider> (new Camera (user, password));
		services = collection.BuildServiceProvider ();
		host = services.GetRequiredService<IFtpServerHost> ();
		host.StartAsync (CancellationToken.None).Wait ();
	}

	public void Stop () {
		host.StopAsync (CancellationToken.None).Wait ();
		services.Dispose ();
	}

	class Camera : IMembershipProvider
	{
		readonly string user, password;

		public Camera (string user, string password) {
			this.user = user;
			this.password = password;
		}

		public Task<MemberValidationResult> ValidateUserAsync (string username, string password) {
			if (username != user || password != this.password)
				return Task.FromResult (new MemberValidationResult (MemberValidationStatus.InvalidLogin));
			var identity = new ClaimsIdentity (new [] { new Claim (ClaimTypes.Name, username) }, "camera");
			return Task.FromResult (new MemberValidationResult (MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal (identity)));
		}
	}
}
