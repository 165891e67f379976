-- Base de dados da empresa de demonstração DEMO (SQLite), lida pelo painel de dados através de ODBC.
-- O exemplo WorkingAreaHost constrói-a a partir deste script, através do controlador ODBC do SQLite.
CREATE TABLE Clientes (
  Codigo VARCHAR(10) PRIMARY KEY,
  Nome VARCHAR(60) NOT NULL,
  Localidade VARCHAR(40)
);
CREATE TABLE Documentos (
  Numero INTEGER PRIMARY KEY,
  Tipo VARCHAR(3) NOT NULL,
  Cliente VARCHAR(10) NOT NULL REFERENCES Clientes (Codigo),
  Data DATE NOT NULL,
  Total NUMERIC(12, 2) NOT NULL
);
INSERT INTO Clientes VALUES ('C001', 'Papelaria Central, Lda.', 'Lisboa');
INSERT INTO Clientes VALUES ('C002', 'Oficina do Norte, S.A.', 'Porto');
INSERT INTO Clientes VALUES ('C003', 'Mercearia Sol Nascente', 'Faro');
INSERT INTO Clientes VALUES ('C004', 'Construções Atlântico, Lda.', 'Lisboa');
INSERT INTO Documentos VALUES (1, 'FT', 'C001', '2025-11-20', 310.00);
INSERT INTO Documentos VALUES (2, 'FT', 'C002', '2025-12-15', 1200.00);
INSERT INTO Documentos VALUES (3, 'FT', 'C001', '2026-01-12', 845.50);
INSERT INTO Documentos VALUES (4, 'FT', 'C003', '2026-02-03', 129.90);
INSERT INTO Documentos VALUES (5, 'FT', 'C002', '2026-03-18', 2310.00);
INSERT INTO Documentos VALUES (6, 'NC', 'C001', '2026-04-02', -45.50);
INSERT INTO Documentos VALUES (7, 'FT', 'C004', '2026-05-27', 5120.75);
INSERT INTO Documentos VALUES (8, 'FT', 'C003', '2026-06-09', 89.10);
INSERT INTO Documentos VALUES (9, 'FT', 'C001', '2026-07-21', 420.00);
