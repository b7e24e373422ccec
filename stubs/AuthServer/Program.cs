// Stand-in for the maker's licence server: a gRPC server on this machine that ALWAYS refuses,
// for registration and login (Gann9SquareAuth) and for BigScale alike. Nothing makes it accept.
using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using PelriRelAuthServer;

// The app's default App.ServerPort.
var port = args.Length > 0 ? int.Parse(args[0]) : 50051;
var server = new Server
{
    Services = { RallaFen.BindService(new RallaFenService()), ECAuth.BindService(new ECAuthService()) },
    Ports = { new ServerPort("localhost", port, ServerCredentials.Insecure) },
};
server.Start();
Console.WriteLine($"licence server stand-in on localhost:{port}; it refuses every call");
Thread.Sleep(Timeout.Infinite);

static class Reply
{
    public const string Refused = "授權未通過 (licence refused by the stand-in server)";
}

class RallaFenService : RallaFen.RallaFenBase
{
    public override Task<AuthReply> Gann9SquareAuth(AuthRequest request, ServerCallContext context)
    {
        Console.WriteLine($"Gann9SquareAuth {request.Email} {request.Deviceid1}: refused");
        return Task.FromResult(new AuthReply { Result = false, Message = Reply.Refused });
    }
}

class ECAuthService : ECAuth.ECAuthBase
{
    public override Task<BigScaleReply> BigScale(BigScaleRequest request, ServerCallContext context)
    {
        Console.WriteLine($"BigScale {request.Email} {request.Deviceid1}: refused");
        return Task.FromResult(new BigScaleReply { Result = false, Message = Reply.Refused });
    }
}
