global using ULoggerProtocol = Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
