// log4net reads its configuration from reporter.exe.config.
[assembly: log4net.Config.XmlConfigurator]
