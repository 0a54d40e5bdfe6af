// Stand-in for the feedback web service: serves FeedbackService over SOAP at the path that the client
// builds. Start: dotnet run --project stubs/FeedbackServer -- --urls http://localhost:3027
// (a SecretKey setting, such as --SecretKey=abc, sets the secret that PerformTest accepts).
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSoapCore();
builder.Services.AddSingleton<FeedbackServer.FeedbackService>();
var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<FeedbackServer.FeedbackService>("/Service.FeedbackExplorer/Service.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();
